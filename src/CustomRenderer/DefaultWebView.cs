/*
 * Subclasses WebView without adding members, so it behaves as WebView.
 */
namespace Presentation_App.CustomRenderer
{
    public class DefaultWebView : WebView
    {
    }
}
