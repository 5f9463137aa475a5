// Stands in for the Windows platform: the device (a Windows desktop) and the app's own information.
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace PlatformStandIn;

public sealed class DesktopDeviceInfo : IDeviceInfo
{
    public string Model => "PC";
    public string Manufacturer => "";
    public string Name => Environment.MachineName;
    public string VersionString => Environment.OSVersion.VersionString;
    public Version Version => Environment.OSVersion.Version;
    public DevicePlatform Platform => DevicePlatform.WinUI;
    public DeviceIdiom Idiom => DeviceIdiom.Desktop;
    public DeviceType DeviceType => DeviceType.Physical;
}

/// <summary>
/// Name and version come from the app's assembly.
/// </summary>
public sealed class AssemblyAppInfo(Assembly app) : IAppInfo
{
    public string PackageName => app.GetName().Name!;
    public string Name => app.GetName().Name!;
    public Version Version => app.GetName().Version!;
    public string VersionString => Version.ToString();
    public string BuildString => Version.Build.ToString();
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

    public void ShowSettingsUI()
    {
    }
}
