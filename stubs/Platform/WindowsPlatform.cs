// Stands in for the Windows platform: installs every stand-in where MAUI looks for the platform.
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;

namespace PlatformStandIn;

public static class WindowsPlatform
{
    public static UiThread UiThread { get; private set; } = null!;

    /// <summary>
    /// The app data folder is $PRESENTATION_APP_DATA when set, else Presentation_App under the
    /// user's local application data; it is created here. Call once, before the app starts.
    /// </summary>
    public static void Install(Assembly appAssembly)
    {
        var folder = Environment.GetEnvironmentVariable("PRESENTATION_APP_DATA");
        var appData = Path.GetFullPath(string.IsNullOrWhiteSpace(folder)
            ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Presentation_App")
            : folder);
        Directory.CreateDirectory(appData);

        UiThread = new UiThread();
        DispatcherProvider.SetCurrent(UiThread);
        SetPlatform(typeof(MainThread), "SetCustomImplementation", (Func<bool>)(() => !UiThread.IsDispatchRequired), (Action<Action>)(action => UiThread.Dispatch(action)));
        SetPlatform(typeof(FileSystem), "SetCurrent", new AppDataFileSystem(appData));
        SetPlatform(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(appData, "preferences.json")));
        SetPlatform(typeof(DeviceInfo), "SetCurrent", new DesktopDeviceInfo());
        SetPlatform(typeof(AppInfo), "SetCurrent", new AssemblyAppInfo(appAssembly));
        SetPlatform(typeof(FilePicker), "SetDefault", new ConsoleFilePicker());
        SetPlatform(typeof(Browser), "SetDefault", new ConsoleBrowser());
        PickedFileReading.Install();
    }

    static void SetPlatform(Type type, string setter, params object[] arguments) =>
        type.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, arguments);
}
