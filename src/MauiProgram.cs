using Microsoft.Extensions.Logging;
using Presentation_App.DependencyServices;

#if WINDOWS
using Microsoft.UI.Xaml;
using Microsoft.UI.Windowing;
using Microsoft.UI;
using Microsoft.UI.Xaml.Media;
using Windows.Graphics;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Input;
using Windows.UI;
using WinUIEx;
using Microsoft.Graphics.Canvas;
using Microsoft.UI.Composition;
using Microsoft.UI.Composition.SystemBackdrops;
using Microsoft.UI.Xaml.Controls;
#endif

namespace Presentation_App;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("HelveticaNeueLTPro-Lt.otf", "HelveticaNeueLTPro-Lt");
                fonts.AddFont("HelveticaNeueLTPro-Md.otf", "HelveticaNeueLTPro-Md");
            });

        // Local application data folder for the WebView2 user data
        string localFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "IxbeVel",
            "PresentationApp",
            "WebView2");

        Environment.SetEnvironmentVariable("WEBVIEW2_USER_DATA_FOLDER", localFolder);

        new WindowDP().InitFullscreenMode(builder);

        return builder.Build();
    }
}
