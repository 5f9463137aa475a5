using Microsoft.Maui.Hosting;
#if WINDOWS
using Microsoft.Maui.LifecycleEvents;
using Microsoft.Maui.Platform;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
#endif
using System;

namespace Presentation_App.DependencyServices
{
    public class WindowDP
    {
        /// <summary>
        /// Must be applied to the builder before it is built, because it hooks every window created
        /// afterwards.
        /// </summary>
        public void InitFullscreenMode(MauiAppBuilder builder)
        {
#if WINDOWS
            builder.ConfigureLifecycleEvents(events =>
            {
                events.AddWindows(windowsLifecycleBuilder =>
                {
                    windowsLifecycleBuilder.OnWindowCreated(window =>
                    {
                        // ExtendsContentIntoTitleBar = false to show windows top line (WinUI Header)
                        // NOT using WinUI Header (system header) because:
                        //  - Not able to use correct color for display dark mode / light mode
                        //  - not able to custom close behavior
                        window.ExtendsContentIntoTitleBar = false;
                        SetBorderlessMaximized(window);
                    });
                });
            });
#endif
        }

#if WINDOWS
        private static void SetBorderlessMaximized(Microsoft.UI.Xaml.Window window)
        {
            var presenter = Microsoft.UI.Windowing.AppWindow.GetFromWindowId(Microsoft.UI.Win32Interop.GetWindowIdFromWindow(WinRT.Interop.WindowNative.GetWindowHandle(window))).Presenter as Microsoft.UI.Windowing.OverlappedPresenter;
            // Windows without an OverlappedPresenter keep their default border, title
            // bar and size.
            if (presenter != null)
            {

                presenter.SetBorderAndTitleBar(false, false);
                presenter.Maximize();
            }
        }
#endif

        /// <summary>
        /// Applies the same borderless, maximized presenter to the app's current window.
        /// </summary>
        public void Fullscreen()
        {
#if WINDOWS
            if (Microsoft.Maui.Controls.Application.Current?.Windows.FirstOrDefault()?.Handler?.PlatformView is Microsoft.UI.Xaml.Window window)
            {
                SetBorderlessMaximized(window);
            }
#endif
        }

        /// <summary>
        /// Ends the whole process with exit code 0, not just the current window.
        /// </summary>
        public void Close()
        {
            System.Environment.Exit(0);
        }
    }
}
