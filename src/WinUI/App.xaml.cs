/*
 * WinUI application host for the MAUI app: the constructor loads the XAML-defined application
 * resources, and the platform calls CreateMauiApp to get the app built by MauiProgram.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Hosting;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Presentation_App.Business;
using Presentation_App.DependencyServices;
using Presentation_App.Helpers;
using Windows.System;

namespace Presentation_App.WinUI
{
    public partial class App : MauiWinUIApplication
    {
        public App()
        {
            this.InitializeComponent();
        }

        protected override MauiApp CreateMauiApp()
        {
            return MauiProgram.CreateMauiApp();
        }
    }
}
