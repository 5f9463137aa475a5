namespace Presentation_App.CustomRenderer
{
    /// <summary>
    /// A web view that a platform renderer loads from Path and Url.
    /// </summary>
    public class CustomWebView : WebView
    {
        public string Path { get; set; }
        public string Url { get; set; }
    }
}
