/*
 * Exercises downloading and importing presentation zips against a local UpdateServer, then checks
 * the Web folder, the stored versions and the screen. Each test points Settings.InfoUrl at the
 * server before Start, so the first page lists what the server offers. It then clicks a row's
 * button and waits: for a success through Settings.GetVersion and UpdateManager.DownloadIsRunning,
 * for a failure through UpdateManager.Progress.ShowError.
 */
using System.IO.Compression;
using Presentation_App.Business;
using Xunit;

namespace Presentation_App.Tests;

public class DownloadTests : AppTests
{
    [Fact]
    public void Download_GetsResourcesFirst_ThenEveryNewerVersion_AndRecordsThem()
    {
        using var server = new UpdateServer().With("getInfo.json", Info(("RESOURCES", [1]), ("demo", [1, 2])))
            .With("RESOURCES-1.zip", Zip("fonts.css", "r1"))
            .With("demo-1.zip", Zip("html/index.html", "v1"))
            .With("demo-2.zip", Zip("html/index.html", "v2"));
        Settings.InfoUrl = server.InfoUrl;
        Start();
        // The label sums the versions above the loaded one: demo offers 1 and 2 at 512 KB each,
        // 1024 KB in all, shown as 1.0 MB.
        Do($"click {N("Name demo", "Download (1.0 MB)")}");
        WaitUntil(() => Settings.GetVersion("demo") == 2 && !UpdateManager.DownloadIsRunning);
        Assert.Equal("v2", File.ReadAllText(WebFile("demo", "html", "index.html")));
        Assert.Equal(1, Settings.GetVersion("RESOURCES"));
        // Only zip requests are compared, so fetches of getInfo.json do not count. The order shows
        // RESOURCES comes before demo, and both demo versions are fetched, oldest first.
        Assert.Equal(["RESOURCES-1.zip", "demo-1.zip", "demo-2.zip"], server.Requests.Where(r => r.EndsWith(".zip")));
        Assert.Contains("Open  Name demo", Show());
    }

    [Theory]
    [InlineData(null, "Error while downloading: The remote server returned an error: (404) Not Found.")]
    [InlineData("<html></html>", "The file demo-1.zip is not a valid zip archive.")]
    public void Download_OfAMissingZip_OrOfAFileThatIsNoZip_ShowsADownloadError(string? zip, string error)
    {
        using var server = new UpdateServer().With("getInfo.json", Info(("demo", [1])));
        if (zip != null)
            server.With("demo-1.zip", zip);
        Settings.InfoUrl = server.InfoUrl;
        Start();
        Do($"click {N("Name demo", "Download")}");
        WaitUntil(() => UpdateManager.Progress.ShowError);
        Assert.Contains("Download Error:   " + error, Show());
        // A failed download records no version, so demo stays at 0.
        Assert.Equal(0, Settings.GetVersion("demo"));
    }

    [Fact]
    public void Download_OfAZipWhoseLastFileIsDamaged_ShowsADownloadError()
    {
        // index.html is unpacked before the damage in app.js is found; the zip is then fetched again.
        var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            foreach (var name in new[] { "index.html", "app.js" })
                using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
                    writer.Write(name);
        var bytes = zip.ToArray();
        // The first "app.js" in the bytes is the name in that entry's local header, which the
        // archive writes before the entry's data.
        var at = bytes.AsSpan().IndexOf("app.js"u8);
        // In a local header the name directly follows the two-byte extra-field length, so at - 2
        // reads that length. Adding the name length and that length to at gives the first byte of
        // app.js's compressed data.
        bytes[at + "app.js".Length + BitConverter.ToUInt16(bytes, at - 2)] = 0xFF; // a deflate block type that does not exist
        using var server = new UpdateServer().With("getInfo.json", Info(("demo", [1]))).With("demo-1.zip", bytes);
        Settings.InfoUrl = server.InfoUrl;
        Start();
        Do($"click {N("Name demo", "Download")}");
        WaitUntil(() => UpdateManager.Progress.ShowError);
        // The damage gives the same message as a file that is no zip at all.
        Assert.Contains("Download Error:   The file demo-1.zip is not a valid zip archive.", Show());
        Assert.Equal(0, Settings.GetVersion("demo"));
    }

    [Fact]
    public void Download_OfAPresentationIdThatLeavesItsFolder_IsRefused()
    {
        // The id ../outside would put its files at Data/Web/../outside, which is Data/outside. The
        // zip is served, so only the check on the id can stop the download.
        using var server = new UpdateServer().With("getInfo.json", Info(("../outside", [1]))).With("../outside-1.zip", Zip("index.html", "x"));
        Settings.InfoUrl = server.InfoUrl;
        Start();
        Do($"click {N("Name ../outside", "Download")}");
        WaitUntil(() => UpdateManager.Progress.ShowError);
        Assert.Contains("The presentation ../outside is not a valid folder name.", Show());
        Assert.False(Directory.Exists(Path.Combine(Data, "outside")));
    }

    [Fact]
    public void ImportingAZip_UnpacksItIntoTheWebFolder_AndRecordsTheVersion()
    {
        var zip = Path.Combine(Data, "picked.zip");
        File.WriteAllBytes(zip, Zip("index.html", "imported"));
        using var server = new UpdateServer().With("getInfo.json", Info(("demo", [1, 2])));
        Settings.InfoUrl = server.InfoUrl;
        Start();
        // The ... button asks for a file, and Answer gives the picker the zip's path.
        Do($"click {N("Name demo", "...")}");
        Answer(zip);
        // The import is recorded as version 2, the highest that getInfo.json offers for demo,
        // although the zip itself carries no version.
        WaitUntil(() => Settings.GetVersion("demo") == 2);
        Assert.Equal("imported", File.ReadAllText(WebFile("demo", "index.html")));

        // A file that is no zip, with no address to fetch it again from, ends the import with an error.
        var notAZip = Path.Combine(Data, "picked.html");
        File.WriteAllText(notAZip, "<html></html>");
        Do($"click {N("Name demo", "...")}");
        Answer(notAZip);
        WaitUntil(() => UpdateManager.Progress.ShowError);
        WaitUntil(() => !Show().Contains("Update in Progress"), 5);
        Assert.Contains("Download Error:", Show());
        // The failed import leaves the files of the earlier one in place.
        Assert.Equal("imported", File.ReadAllText(WebFile("demo", "index.html")));
    }
}
