using Presentation_App.ViewModel;
using Microsoft.Maui.ApplicationModel;
using Presentation_App.DependencyServices;
using System;
using System.Threading.Tasks;

namespace Presentation_App.Helpers
{
    public static class WebHelper
    {
        public static string GetExternalUrl(string url)
        {
            var uri = new Uri(url);
            var queryParams = System.Web.HttpUtility.ParseQueryString(uri.Query);
            return queryParams.Get("externalurl");
        }
        /// <summary>
        /// Being async void, it returns to the caller at the first await and cannot be awaited.
        /// Nothing happens unless the link carries an externalurl.
        /// </summary>
        public static async void OpenInExternalBrowserIfNecessary(string url)
        {
            var externalUrl = WebHelper.GetExternalUrl(url);
            if (!string.IsNullOrWhiteSpace(externalUrl))
            {
                var options = new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Hide
                };
                await Browser.OpenAsync(externalUrl, options);

                // Browser.OpenAsync returns before the browser window shows, so fullscreen is requested again a few times
                for (int i = 0; i <= 10; i++)
                {
                    await Task.Delay(1000);
                    new WindowDP().Fullscreen();
                }
            }
        }
    }
}
