// Stands in for the Windows platform: the file dialog, the system browser and alerts, on the console.
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Storage;

namespace PlatformStandIn;

/// <summary>
/// A dialog prints its question and takes the next input line as its answer.
/// </summary>
public static class Prompts
{
    static TaskCompletionSource<string?>? pending;

    public static bool Waiting => Volatile.Read(ref pending) != null;

    public static Task<string?> Ask(string question)
    {
        Console.WriteLine(question);
        var answer = new TaskCompletionSource<string?>(TaskCreationOptions.RunContinuationsAsynchronously);
        Volatile.Write(ref pending, answer);
        return answer.Task;
    }

    /// <summary>
    /// Hands the line to the dialog that waits for one; false when none waits.
    /// </summary>
    public static bool Answer(string? line)
    {
        var answer = Interlocked.Exchange(ref pending, null);
        answer?.SetResult(line);
        return answer != null;
    }

    /// <summary>
    /// DisplayAlert: yes accepts, anything else cancels.
    /// </summary>
    public static async Task<bool> Alert(Page page, AlertArguments alert)
    {
        var buttons = alert.Accept == null ? $"[{alert.Cancel}]" : $"[{alert.Accept}] yes / [{alert.Cancel}] no";
        var answer = await Ask($"Alert: {alert.Title}\n{alert.Message}\n{buttons}");
        return alert.Accept != null && string.Equals(answer?.Trim(), "yes", StringComparison.OrdinalIgnoreCase);
    }
}

public sealed class ConsoleFilePicker : IFilePicker
{
    public async Task<FileResult?> PickAsync(PickOptions? options = null)
    {
        var types = options?.FileTypes?.Value ?? [];
        var path = await Prompts.Ask($"File dialog ({string.Join(", ", types)}): type the file's path, or an empty line to cancel");
        return string.IsNullOrWhiteSpace(path) ? null : new FileResult(Path.GetFullPath(path.Trim()));
    }

    public async Task<IEnumerable<FileResult>?> PickMultipleAsync(PickOptions? options = null)
    {
        var file = await PickAsync(options);
        return file == null ? [] : [file];
    }
}

public sealed class ConsoleBrowser : IBrowser
{
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        Console.WriteLine("System browser opens " + uri);
        return Task.FromResult(true);
    }
}
