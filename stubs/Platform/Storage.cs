// Stands in for the Windows platform: the app data folder, the app package files, the preferences
// and reading a picked file.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using HarmonyLib;
using Microsoft.Maui.Storage;

namespace PlatformStandIn;

/// <summary>
/// The app data folder is given; the app package files are those beside the running program.
/// </summary>
public sealed class AppDataFileSystem(string appDataDirectory) : IFileSystem
{
    public string AppDataDirectory => appDataDirectory;

    public string CacheDirectory => Path.Combine(appDataDirectory, "Cache");

    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

/// <summary>
/// Preferences kept across restarts in one JSON file, read and written on every call.
/// </summary>
public sealed class FilePreferences(string file) : IPreferences
{
    readonly object locker = new();

    static string Key(string key, string? sharedName) => sharedName == null ? key : sharedName + "/" + key;

    Dictionary<string, string> Load() =>
        File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? new() : new();

    void Change(Action<Dictionary<string, string>> change)
    {
        lock (locker)
        {
            var values = Load();
            change(values);
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }
    }

    public bool ContainsKey(string key, string? sharedName = null)
    {
        lock (locker) return Load().ContainsKey(Key(key, sharedName));
    }

    public void Remove(string key, string? sharedName = null) => Change(values => values.Remove(Key(key, sharedName)));

    public void Clear(string? sharedName = null) =>
        Change(values =>
        {
            foreach (var key in values.Keys.Where(k => sharedName == null ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList())
            {
                values.Remove(key);
            }
        });

    public void Set<T>(string key, T value, string? sharedName = null) =>
        Change(values =>
        {
            // As on Windows, a null value removes the key.
            if (value == null)
                values.Remove(Key(key, sharedName));
            else
                values[Key(key, sharedName)] = Convert.ToString(value, CultureInfo.InvariantCulture)!;
        });

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        lock (locker)
        {
            if (!Load().TryGetValue(Key(key, sharedName), out var text))
            {
                return defaultValue;
            }

            return (T)Convert.ChangeType(text, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
        }
    }
}

/// <summary>
/// On Windows a picked file opens from its path; MAUI's plain net10.0 build has no such code, so
/// the stand-in gives FileBase that behaviour.
/// </summary>
static class PickedFileReading
{
    public static void Install()
    {
        var method = typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic)!;
        new Harmony("PlatformStandIn").Patch(method, prefix: new HarmonyMethod(typeof(PickedFileReading), nameof(OpenFromPath)));
    }

    static bool OpenFromPath(FileBase __instance, ref Task<Stream> __result)
    {
        __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath));
        return false;
    }
}
