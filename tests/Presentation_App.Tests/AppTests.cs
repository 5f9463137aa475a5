using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using PlatformStandIn;
using Presentation_App.Business;
using Xunit;

// Settings keeps one file path for the run and UpdateManager is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Presentation_App.Tests;

/// <summary>
/// Starts the app as host/ does, on the platform stand-in, in an app data folder emptied for each
/// test, and drives it through the stand-in's screen as a user would.
/// </summary>
public abstract class AppTests : IDisposable
{
    protected static readonly string Data = Path.Combine(Path.GetTempPath(), "presentation-app-tests-" + Environment.ProcessId);
    protected static UiThread Ui => WindowsPlatform.UiThread;

    static AppTests()
    {
        // The test host keeps pool threads busy; the app's timers and awaits need free ones.
        ThreadPool.SetMinThreads(16, 16);
        Environment.SetEnvironmentVariable("PRESENTATION_APP_DATA", Data);
        WindowsPlatform.Install(typeof(MauiProgram).Assembly);
    }

    Window? window;
    protected Screen Screen = null!;

    protected AppTests()
    {
        foreach (var entry in new DirectoryInfo(Data).EnumerateFileSystemInfos())
        {
            if (entry is DirectoryInfo folder) folder.Delete(true);
            else entry.Delete();
        }

        // What a new process starts with: no download running or queued, no login, nobody told of
        // downloads.
        ((Thread?)typeof(UpdateManager).GetField("DownloadThread", BindingFlags.Static | BindingFlags.NonPublic)!.GetValue(null))?.Join();
        UpdateManager.Progress = new ProgressModel();
        typeof(Login).GetField("LastSuccessfulLogin", BindingFlags.Static | BindingFlags.NonPublic)!.SetValue(null, null);
        typeof(UpdateManager).GetField("OnDownloadCompleted", BindingFlags.Static | BindingFlags.NonPublic)!.SetValue(null, null);
        // A local file as the API URL: nothing is fetched unless a test says so.
        Settings.InfoUrl = Path.Combine(Data, "none.json");
    }

    protected void Start()
    {
        Close();
        window = Ui.Invoke(() => (Window)((IApplication)MauiProgram.CreateMauiApp().Services.GetRequiredService<IApplication>()).CreateWindow(null));
        Screen = new Screen(window, Ui);
        Ui.WaitIdle();
    }

    void Close()
    {
        if (window != null)
            Ui.Invoke(() => ((IWindow)window).Destroying());
        window = null;
    }

    public void Dispose() => Close();

    protected Page Page => Screen.CurrentPage;

    protected string Show() => Screen.Show();

    /// <summary>
    /// The number the screen gives the control shown as <paramref name="control"/> on the first line
    /// that holds <paramref name="line"/>.
    /// </summary>
    protected int N(string line, string control)
    {
        var text = Show();
        var match = text.Split('\n').Where(l => l.Contains(line))
            .Select(l => Regex.Match(l, @"\[(\d+)\] " + Regex.Escape(control))).FirstOrDefault(m => m.Success);
        Assert.True(match != null, $"no '{control}' on a line with '{line}' in:\n{text}");
        return int.Parse(match.Groups[1].Value);
    }

    protected void Do(string command)
    {
        Assert.Null(Screen.Execute(command));
        Ui.WaitIdle();
    }

    protected void Answer(string line)
    {
        Assert.True(Prompts.Answer(line), "no dialog waits for an answer");
        Ui.WaitIdle();
    }

    protected static void WaitUntil(Func<bool> condition, int seconds = 30)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        // The app may be writing what the condition reads: a failed read counts as not yet.
        while (!Try(condition))
        {
            Assert.True(DateTime.Now < end, "timed out");
            Thread.Sleep(100);
        }
        Ui.WaitIdle();
    }

    static bool Try(Func<bool> condition)
    {
        try { return condition(); }
        catch (Exception) { return false; }
    }

    protected static string WebFile(params string[] path) => Path.Combine([Data, "Web", .. path]);

    protected static void WriteFile(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, text);
    }

    /// <summary>
    /// Stores presentations as the app keeps them, each with its files in Web/id when loaded.
    /// </summary>
    protected static void Stored(string? main, params string[] ids)
    {
        var data = new PresentationDataLocal { MainPresentationId = main };
        foreach (var id in ids)
        {
            data.Presentations.Add(new PresentationDataLocal.Presentation { PresentationId = id, Name = "Name " + id, VersionLoaded = 1, Versions = { new VersionInfo { Version = 1, Url = id + "-1.zip", SizeKb = 512 } } });
            WriteFile(WebFile(id, "index.html"), id);
        }

        Settings.SavePresentationDataLocal(data);
    }

    /// <summary>
    /// getInfo.json with each presentation offering the given versions as id-version.zip.
    /// </summary>
    protected static string Info(params (string Id, int[] Versions)[] presentations) =>
        JsonConvert.SerializeObject(presentations.Select((p, i) => new
        {
            PresentationId = p.Id,
            Name = "Name " + p.Id,
            Position = i,
            Versions = p.Versions.Select(v => new { Version = v, VersionName = "v" + v, Url = $"{p.Id}-{v}.zip", SizeKb = 512 }),
        }));

    protected static byte[] Zip(string name, string text)
    {
        var bytes = new MemoryStream();
        using (var archive = new ZipArchive(bytes, ZipArchiveMode.Create, true))
        using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
            writer.Write(text);
        return bytes.ToArray();
    }

    /// <summary>
    /// The update server: serves the files it is given on 127.0.0.1 and notes what was asked for.
    /// </summary>
    protected sealed class UpdateServer : IDisposable
    {
        readonly HttpListener listener = new();
        readonly Dictionary<string, byte[]> files = new();
        public readonly List<string> Requests = new();
        public string InfoUrl => Root + "getInfo.json";
        readonly string Root;

        public UpdateServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Root = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Root);
            listener.Start();
            _ = Task.Run(Serve);
        }

        public UpdateServer With(string path, string text) => With(path, Encoding.UTF8.GetBytes(text));

        public UpdateServer With(string path, byte[] body)
        {
            lock (files) files[path] = body;
            return this;
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                var path = context.Request.Url!.AbsolutePath.TrimStart('/');
                byte[]? body;
                lock (files) files.TryGetValue(path, out body);
                lock (Requests) Requests.Add(path);
                context.Response.StatusCode = body == null ? 404 : 200;
                if (body != null)
                    await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}
