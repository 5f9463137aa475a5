/*
 * Picks the start page at launch: a saved main presentation whose HTML file can still be found
 * opens directly, and anything else opens the settings page, each inside a navigation page.
 */
using Presentation_App.Business;

namespace Presentation_App;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();
        var mainPresentationId = GetMainPresentationId();
        if (!string.IsNullOrWhiteSpace(mainPresentationId))
        {
            MainPage = new NavigationPage(new PresentationPage(mainPresentationId));
        }
        else
        {
            MainPage = new NavigationPage(new SettingsPage());
        }
    }

    // Returnerar main-presentationens id i PresentationDataLocal om filen finns, annars null
    private static string GetMainPresentationId()
    {
        var localData = Settings.LoadPresentationDataLocal();

        if (localData == null || localData.IsEmpty || string.IsNullOrWhiteSpace(localData.MainPresentationId))
        {
            return null;
        }

        // A saved id is not enough; if its HTML file no longer resolves, startup falls back to
        // settings.
        if (string.IsNullOrWhiteSpace(DirectoryManager.GetHtmlFile(localData.MainPresentationId)))
        {
            return null;
        }
        return localData.MainPresentationId;
    }
}
