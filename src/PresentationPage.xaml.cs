/*
 * Shows a presentation full screen in a WebView and offers a hidden long-press route to login or
 * settings. Construction builds the UI, hides the navigation bar and queues loading on the main
 * thread. Loading writes a local redirect HTML file for the presentation if none exists, then
 * points the WebView at it. Holding the hidden button for three seconds starts a delayed task that
 * shows an overlay and navigates, and releasing earlier cancels it.
 */
using Presentation_App.Business;
using Presentation_App.CustomRenderer;
using Presentation_App.Helpers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;

namespace Presentation_App;

public partial class PresentationPage : ContentPage
{
    /// <summary>
    /// Time and URL of the last handled navigation, which Browser_Navigating uses to drop rapid
    /// repeats of the same URL.
    /// </summary>
    private DateTime? LastNavigatedTime;
    private string LastNavigatedUrl = "";

    private static readonly TimeSpan HiddenSettingsHoldTime = TimeSpan.FromSeconds(3);
    private CancellationTokenSource _hiddenSettingsCts;
    /// <summary>
    /// Set once a hold completes; after that, press and release return at once, so the action fires
    /// only once per page.
    /// </summary>
    private bool _hiddenSettingsActionTriggered;

    public PresentationPage()
    {
        InitPresentationPage(Settings.CurrentPresentation);
    }
    
    public PresentationPage(string presentationId)
    {
        InitPresentationPage(presentationId);    
    }

    private void InitPresentationPage(string presentationId)
    {
        InitializeComponent();

        NavigationPage.SetHasNavigationBar(this, false);

        Browser.Margin = new Thickness(0);
    
        MainThread.BeginInvokeOnMainThread(() => OpenPresentationInBrowser(presentationId));
    }

    private async void OpenPresentationInBrowser(string currentPresentation)
    {
        var webFilesDirectory = Path.Combine(Microsoft.Maui.Storage.FileSystem.Current.AppDataDirectory, "Web");

        var indexFileWithPath = Path.Combine(webFilesDirectory, $"{currentPresentation}.html");

        // The redirect file is built only when missing, so later loads of the same presentation
        // reuse the file already written.
        if (!File.Exists(indexFileWithPath))
        {
            using (var fileStream = await Microsoft.Maui.Storage.FileSystem.Current.OpenAppPackageFileAsync("redirect.html"))
            using (var reader = new StreamReader(fileStream))
            {
                var text = await reader.ReadToEndAsync();
                var htmlFile = DirectoryManager.GetHtmlFile(currentPresentation);
                var purePath = Path.Combine(currentPresentation, htmlFile);
                // The template's placeholder becomes the relative path presentationId/htmlFile,
                // e.g. "abc/index.html" when GetHtmlFile returns "index.html".
                text = text.Replace(@"%PLACEHOLDER%", purePath);
                
                using var fs = File.OpenWrite(indexFileWithPath);
                using var writer = new StreamWriter(fs);
                writer.Write(text);
            }
        }

        Browser.Source = new UrlWebViewSource
        {
            Url = indexFileWithPath,
        };
    }
    
    private void Browser_Navigating(object sender, WebNavigatingEventArgs e)
    {
        var now = DateTime.Now;
        
        if (LastNavigatedTime.HasValue)
        {
            // less than 1/10 sec after last navigation -> probably some loop
            if ((now - LastNavigatedTime.Value).TotalSeconds < 0.1 && LastNavigatedUrl == e.Url)
            {
                // Refreshing the timestamp on a skipped repeat keeps a loop suppressed for as long
                // as events keep arriving within 0.1 seconds of each other.
                LastNavigatedTime = now;
                return;
            }
        }
        LastNavigatedTime = now;
        LastNavigatedUrl = e.Url;
        // A link with ?externalurl= opens that address in the system browser.
        WebHelper.OpenInExternalBrowserIfNecessary(e.Url);
    }
    
    private void Browser_Navigated(object sender, WebNavigatedEventArgs e)
    {
    }
    
    private void HiddenSettingsButton_Pressed(object sender, EventArgs e)
    {
	    if (_hiddenSettingsActionTriggered)
	    {
		    return;
	    }

	    // Cancels any earlier pending hold before a new one starts.
	    _hiddenSettingsCts?.Cancel();
	    _hiddenSettingsCts?.Dispose();
	    _hiddenSettingsCts = new CancellationTokenSource();
	    var token = _hiddenSettingsCts.Token;

	    _ = Task.Run(async () =>
	    {
		    try
		    {
			    await Task.Delay(HiddenSettingsHoldTime, token);
			    if (token.IsCancellationRequested)
				    return;

			    _hiddenSettingsActionTriggered = true;
			    MainThread.BeginInvokeOnMainThread(async () =>
			    {
				    LoadingOverlay.IsVisible = true;
				    // The short yield lets the overlay appear before navigation begins.
				    await Task.Delay(10);
				    Login.NavigateToLoginOrSettings();
			    });
		    }
		    catch (TaskCanceledException)
		    {
		    }
		    catch
		    {
		    }
	    }, token);
    }

    /// <summary>
    /// Releasing before three seconds cancels and disposes the pending hold.
    /// </summary>
    private void HiddenSettingsButton_Released(object sender, EventArgs e)
    {
	    if (_hiddenSettingsActionTriggered)
		    return;

	    if (_hiddenSettingsCts != null)
	    {
		    try { _hiddenSettingsCts.Cancel(); }
		    catch { /* ignore */ }
		    finally
		    {
			    _hiddenSettingsCts.Dispose();
			    _hiddenSettingsCts = null;
		    }
	    }
    }
}
