// The start, in WinUI's place: WinUI's App hands construction to MauiProgram.CreateMauiApp, then
// creates the app from the built services and its window, and runs the UI loop.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PlatformStandIn;
using Presentation_App;

WindowsPlatform.Install(typeof(MauiProgram).Assembly);
var window = WindowsPlatform.UiThread.Invoke(() =>
{
    var mauiApp = MauiProgram.CreateMauiApp();
    var app = mauiApp.Services.GetRequiredService<IApplication>();
    return (Window)app.CreateWindow(null);
});

new Screen(window, WindowsPlatform.UiThread).Run(Console.In);
