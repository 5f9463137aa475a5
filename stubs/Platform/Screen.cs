// Stands in for the Windows platform: the window, the screen and the mouse and keyboard, as text.
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace PlatformStandIn;

/// <summary>
/// Prints the current page as plain text, numbering every control that takes input, and runs the
/// commands typed against those numbers.
/// </summary>
public sealed class Screen
{
    public const string Commands = "click N, press N, release N, type N TEXT, enter N, check N, navigate URL, wait SECONDS, show";

    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!;

    readonly Window window;
    readonly UiThread ui;
    readonly MauiContext context;
    readonly List<Element> controls = new();
    readonly ConditionalWeakTable<WebView, string> addresses = new();

    /// <summary>
    /// Gives the window a handler, as WinUI does, so that alerts reach the console.
    /// </summary>
    public Screen(Window window, UiThread ui)
    {
        this.window = window;
        this.ui = ui;
        var services = new ServiceCollection()
            .AddKeyedSingleton<Func<Page, AlertArguments, Task<bool>>>("Microsoft.Maui.Controls.DisplayAlert", (_, _) => Prompts.Alert)
            .BuildServiceProvider();
        context = new MauiContext(services);
        ui.Invoke(() =>
        {
            var handler = new WindowHandler();
            handler.SetMauiContext(context);
            window.Handler = handler;
        });
    }

    public Page CurrentPage => ui.Invoke(() => window.Page is NavigationPage navigation ? navigation.CurrentPage : window.Page!);

    /// <summary>
    /// Reads commands until the input ends, printing the page after each one.
    /// </summary>
    public void Run(TextReader input)
    {
        Console.WriteLine(Show());
        string? line;
        while ((line = input.ReadLine()) != null)
        {
            if (!Prompts.Answer(line))
            {
                var error = Execute(line);
                if (error != null)
                {
                    Console.WriteLine(error);
                    continue;
                }
            }

            ui.WaitIdle();
            if (!Prompts.Waiting)
            {
                Console.WriteLine(Show());
            }
        }
    }

    /// <summary>
    /// The current page as text; the numbers it gives are the ones the commands take.
    /// </summary>
    public string Show() => ui.Invoke(() =>
    {
        AttachHandlers();
        controls.Clear();
        var page = window.Page is NavigationPage navigation ? navigation.CurrentPage : window.Page!;
        var lines = new List<string> { $"== {page.GetType().Name} ==" };
        lines.AddRange(Render(page));
        return string.Join(Environment.NewLine, lines);
    });

    /// <summary>
    /// Runs one command; returns what is wrong with it, or null.
    /// </summary>
    public string? Execute(string line)
    {
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        var command = parts.Length > 0 ? parts[0].ToLowerInvariant() : "";
        var argument = parts.Length > 1 ? parts[1] : "";
        switch (command)
        {
            case "show":
                return null;
            case "wait":
                if (!double.TryParse(argument, System.Globalization.CultureInfo.InvariantCulture, out var seconds) || seconds < 0)
                    return "wait takes a number of seconds";
                Thread.Sleep(TimeSpan.FromSeconds(seconds));
                return null;
            case "navigate":
                return string.IsNullOrWhiteSpace(argument) ? "navigate takes a URL" : ui.Invoke(() => Navigate(argument));
            case "click" or "press" or "release" or "type" or "enter" or "check":
                if (!int.TryParse(argument, out var number) || number < 1 || number > controls.Count)
                    return $"there is no control {argument}";
                return ui.Invoke(() => Act(command, controls[number - 1], parts.Length > 2 ? parts[2] : ""));
            default:
                return $"unknown command '{line.Trim()}'; the commands are: {Commands}";
        }
    }

    string? Act(string command, Element control, string text)
    {
        switch (command, control)
        {
            case ("click", Button button):
                button.SendClicked();
                return null;
            case ("click", Label label) when label.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                foreach (var tap in label.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    SendTapped.Invoke(tap, [label, null]);
                return null;
            case ("press", Button button):
                button.SendPressed();
                return null;
            case ("release", Button button):
                button.SendReleased();
                return null;
            case ("type", Entry entry):
                entry.Text = text;
                return null;
            case ("enter", Entry entry):
                entry.SendCompleted();
                return null;
            case ("check", RadioButton radio):
                radio.IsChecked = true;
                return null;
            case ("check", CheckBox checkBox):
                checkBox.IsChecked = !checkBox.IsChecked;
                return null;
            default:
                return $"{command} does not work on a {control.GetType().Name}";
        }
    }

    /// <summary>
    /// A link clicked in the page's web view: its navigating event, then, unless cancelled, its
    /// navigated event.
    /// </summary>
    string? Navigate(string url)
    {
        var webView = Descendants(CurrentPage).OfType<WebView>().FirstOrDefault(w => IsShown(w));
        if (webView == null)
        {
            return "this page shows no web view";
        }

        var source = new UrlWebViewSource { Url = url };
        var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, url);
        ((IWebViewController)webView).SendNavigating(navigating);
        if (!navigating.Cancel)
        {
            addresses.AddOrUpdate(webView, url);
            ((IWebViewController)webView).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, WebNavigationResult.Success));
        }

        return null;
    }

    /// <summary>
    /// The pages shown get a handler, so that they can show alerts.
    /// </summary>
    void AttachHandlers()
    {
        var pages = new List<Page> { window.Page! };
        if (window.Page is NavigationPage navigation)
            pages.Add(navigation.CurrentPage);
        foreach (var page in pages.Where(p => p.Handler == null))
        {
            var handler = new PageHandler();
            handler.SetMauiContext(context);
            page.Handler = handler;
        }
    }

    static bool IsShown(Element? element)
    {
        for (; element != null; element = element.Parent)
        {
            if (element is VisualElement { IsVisible: false })
                return false;
        }

        return true;
    }

    static IEnumerable<Element> Descendants(Element element) =>
        ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().SelectMany(child => Descendants(child).Prepend(child));

    string Number(Element control)
    {
        controls.Add(control);
        return $"[{controls.Count}] ";
    }

    List<string> Render(Element element)
    {
        if (element is VisualElement { IsVisible: false })
            return [];

        switch (element)
        {
            case Label label:
                var text = label.FormattedText?.ToString() ?? label.Text;
                if (string.IsNullOrEmpty(text))
                    return [];
                return [label.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? Number(label) + text : text];
            case Button button:
                return [Number(button) + (string.IsNullOrEmpty(button.Text) ? "(button)" : button.Text)];
            case Entry entry:
                var value = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
                return [Number(entry) + $"\"{value}\""];
            case CheckBox checkBox:
                return [Number(checkBox) + (checkBox.IsChecked ? "[x]" : "[ ]")];
            case RadioButton radio:
                return [Number(radio) + (radio.IsChecked ? "(o)" : "( )")];
            case ProgressBar progress:
                return [$"progress {progress.Progress * 100:0}%"];
            case ActivityIndicator indicator:
                return indicator.IsRunning ? ["(working)"] : [];
            case WebView webView:
                return ["web view: " + (addresses.TryGetValue(webView, out var address) ? address : (webView.Source as UrlWebViewSource)?.Url)];
        }

        var children = ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().Select(Render).Where(c => c.Count > 0).ToList();
        // The children of a row, or of a grid, that fit on one line each are printed on one line.
        if (element is Grid or StackLayout { Orientation: StackOrientation.Horizontal } && children.All(c => c.Count == 1))
            return children.Count == 0 ? [] : [string.Join("  ", children.Select(c => c[0]))];
        return children.SelectMany(c => c).ToList();
    }

    /// <summary>
    /// A page's handler: no platform view; a navigation it is asked for is finished at once.
    /// </summary>
    sealed class PageHandler() : ViewHandler<IView, object>(new PropertyMapper<IView, PageHandler>(), NavigationCommands)
    {
        static readonly CommandMapper<IView, PageHandler> NavigationCommands = new()
        {
            [nameof(IStackNavigation.RequestNavigation)] = (handler, view, request) =>
                ((IStackNavigation)view).NavigationFinished(((NavigationRequest)request!).NavigationStack),
        };

        /// <summary>
        /// The page's platform view is a bare object in this stub, where MAUI on Windows gives a
        /// page a WinUI panel, so nothing is drawn.
        /// </summary>
        protected override object CreatePlatformView() => new();
    }

    sealed class WindowHandler() : ElementHandler<IWindow, object>(new PropertyMapper<IWindow, WindowHandler>())
    {
        /// <summary>
        /// The window's platform element is a bare object here, unlike MAUI on Windows, whose
        /// window handler wraps a WinUI Window.
        /// </summary>
        protected override object CreatePlatformElement() => new();
    }
}
