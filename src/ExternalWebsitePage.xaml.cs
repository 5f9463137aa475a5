/*
 * Shows an external login site in the app, loading a fixed authorization address at start and then
 * whatever the user types in the address bar. iOS uses the custom browser control, WinUI uses the
 * standard web view with a URL source, and other platforms get a small HTML page that redirects at
 * once to the address. The back button pushes a new presentation page onto the stack.
 */
using Presentation_App.Business;
using Presentation_App.CustomRenderer;

namespace Presentation_App
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExternalWebsitePage : ContentPage
    {
        public ExternalWebsitePage()
        {
            InitializeComponent();
            InitBrowser();
        }

        private void InitBrowser()
       {
            SetBrowserUrl("https://auth.sample-portal.example/auth/realms/demo/protocol/openid-connect/auth?client_id=YOUR_CLIENT_ID&redirect_uri=https://demo.sample-portal.example/portal/jwtLogin.seam&response_type=code&scope=read", true);
        }

        /// <summary>
        /// The initial flag matters only on iOS, where it clears the custom browser's Path before
        /// the Url is set.
        /// </summary>
        private void SetBrowserUrl(string page, bool initial = false)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                CustomBrowser.IsVisible = true;
                if (initial == true)
                {
                    CustomBrowser.Path = "";
                    CustomBrowser.Url = page;
                }
                else
                {
                    CustomBrowser.Url = page;
                }
            }
            else if (Device.RuntimePlatform == Device.WinUI)
            {
                Browser.IsVisible = true;
                // A UriFormatException from a typed address is ignored so the page stays open;
                // other exceptions propagate.
                try
                {
                    Browser.Source = new UrlWebViewSource { Url = page };
                }
                catch (UriFormatException)
                {
                }
                catch (Exception)
                {
                    throw;
                }
            }
            else //Android
            {
                Browser.IsVisible = true;
                
                HtmlWebViewSource htmlSource = new HtmlWebViewSource();
                // The address fills all three placeholders: a zero-delay meta refresh, a script
                // location.replace and a fallback link, so the redirect still happens without
                // script.
                string redirectScript = @"<html>
                                                <head>
                                                    <META HTTP-EQUIV=""Refresh"" CONTENT=""0; URL={0}"">
                                                    <script language=""JavaScript"">
	                                                   location.replace(""{0}"");
	                                                </script>
                                                </head>
                                                <body>
                                                    <a href=""{0}"">Startpage</a>
                                                </body>
                                                </html>";

                htmlSource.Html = string.Format(redirectScript, page);
                // BaseUrl is set to the same address so that relative references in the loaded
                // page resolve against it.
                htmlSource.BaseUrl = page;
                Browser.Source = htmlSource;

            }
        }

        private void Browser_Navigating(object sender, WebNavigatingEventArgs e)
        {
        }

        private void Browser_Navigated(object sender, WebNavigatedEventArgs e)
        {
        }

        private void ButtonAddressBar_Clicked(object sender, EventArgs e)
        {
            SetBrowserUrl(Url.Text);
        }

        private void Back_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new PresentationPage());
        }

    }
}
