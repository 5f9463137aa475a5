/*
 * Drives the settings page, reached here by storing no main presentation, through loading the
 * list, the API URL field, the default and portfolio choices, opening, deleting and the timed
 * update check. Tests set the server or file before Start. They then read back Settings and the
 * files in the data folder to see what the page stored.
 */
using Presentation_App.Business;
using Xunit;

namespace Presentation_App.Tests;

public class SettingsPageTests : AppTests
{
    [Fact]
    public void List_MergesGetInfo_DropsWhatIsNoLongerOffered_AndShowsTheCheckTimeOrTheError()
    {
        Stored(null, "old", "demo");
        using var server = new UpdateServer().With("getInfo.json", Info(("demo", [1]), ("new", [1])));
        Settings.InfoUrl = server.InfoUrl;
        Start();
        var page = Show();
        Assert.Contains("Name demo", page);
        // A presentation known only from getInfo.json is listed with a bracketed control after its
        // name.
        Assert.Contains("Name new  [", page);
        Assert.DoesNotContain("Name old", page);
        Assert.Matches(@"Last Update Check:  \d{4}-\d\d-\d\d \d\d:\d\d:\d\d", page);
        Assert.Equal(["demo", "new"], Settings.LoadPresentationDataLocal().Presentations.Select(p => p.PresentationId));
        // Dropping old from the list also removes its folder under Web.
        Assert.False(Directory.Exists(WebFile("old")));

        // An empty list removes nothing.
        server.With("getInfo.json", "[]");
        Start();
        Assert.Contains("Name new", Show());

        // The server answers 404 for missing.json, and the page shows the access error but keeps
        // the stored list.
        Settings.InfoUrl = server.InfoUrl.Replace("getInfo", "missing");
        Start();
        page = Show();
        Assert.Contains("Last Update Check:  Can't access API URL. Please check internet connection.", page);
        Assert.Contains("Name demo", page);
    }

    [Fact]
    public void Apply_StoresTheTypedUrlAcrossRestarts_AndReloads_ResetStoresTheResetUrl()
    {
        using var server = new UpdateServer().With("getInfo.json", Info(("demo", [1])));
        Start();
        // The text field, shown in quotes, is the one on the API URL line.
        Do($"type {N("API URL:", "\"")} {server.InfoUrl}");
        Do($"click {N("API URL:", "Apply")}");
        Assert.Contains("Name demo", Show());

        Start();
        // After a restart the field still shows the applied URL, so it was stored.
        Assert.Contains($"\"{server.InfoUrl}\"", Show());

        Do($"click {N("API URL:", "Reset")}");
        Assert.Equal("https://presentation.vendor.example/server/getInfo.json", Settings.InfoUrl);
        Assert.Contains("\"https://presentation.vendor.example/server/getInfo.json\"", Show());
    }

    [Fact]
    public void Browse_LoadsTheListFromAJsonFile_AndMakesItTheApiUrl_OrShowsItIsInvalid()
    {
        var file = Path.Combine(Data, "list.json");
        WriteFile(file, Info(("demo", [1])));
        Start();
        Do($"click {N("API URL:", "Browse")}");
        // Loading the picked JSON file both lists its entries and makes its path the API URL.
        Answer(file);
        Assert.Contains("Name demo", Show());
        Assert.Equal(file, Settings.InfoUrl);

        WriteFile(file, "not json");
        Do($"click {N("API URL:", "Browse")}");
        Answer(file);
        // The same path now holds text that is no JSON, and the check line reports it.
        Assert.Contains("Last Update Check:  Error: invalid getInfo.json", Show());
    }

    [Fact]
    public void Default_RadioOrLabel_MarksThePresentationMain_AndTheNextStartOpensIt()
    {
        Stored(null, "a", "b");
        Start();
        Do($"check {N("Name b", "( )")}");
        WaitUntil(() => Settings.LoadPresentationDataLocal().MainPresentationId == "b");

        Do($"click {N("Name a", "Default")}");
        WaitUntil(() => Settings.LoadPresentationDataLocal().MainPresentationId == "a");
        var rows = Show().Split('\n');
        // Choosing a leaves it as the only marked row, and b's radio is cleared.
        Assert.Contains("(o)", rows.Single(l => l.Contains("Name a")));
        Assert.Contains("( )", rows.Single(l => l.Contains("Name b")));

        Start();
        Assert.IsType<PresentationPage>(Page);
        // The next start opens a through the page a.html at the top of Web.
        Assert.Contains("web view: " + WebFile("a.html"), Show());
    }

    [Fact]
    public void Portfolio_CheckboxOrLabel_TogglesIt_AndSettingsJsListsTheMarked()
    {
        Stored(null, "a", "b");
        Start();
        Do($"check {N("Name b", "[ ]")}");
        WaitUntil(() => File.Exists(WebFile("settings.js")));
        // settings.js lists the marked ids as a script constant.
        Assert.Equal("const gProductPortfolioPresentations = [\"b\"];", File.ReadAllText(WebFile("settings.js")));

        Do($"click {N("Name b", "Portfolio")}");
        // Clicking the label removes the mark from settings.js and from the stored data.
        WaitUntil(() => File.ReadAllText(WebFile("settings.js")) == "const gProductPortfolioPresentations = [];");
        Assert.False(Settings.LoadPresentationDataLocal().Presentations.Single(p => p.PresentationId == "b").ShowInProductPortfolio);
    }

    [Fact]
    public void Open_WritesTheRedirectPage_AndShowsIt()
    {
        Stored(null, "demo");
        // With an index under html/, the redirect page written for Open points there.
        WriteFile(WebFile("demo", "html", "index.html"), "demo");
        Start();
        Do($"click {N("Name demo", "Open")}");
        Assert.IsType<PresentationPage>(Page);
        Assert.Contains("web view: " + WebFile("demo.html"), Show());
        Assert.Contains("url=demo/html/index.html\"", File.ReadAllText(WebFile("demo.html")));

        // Back on the settings page, nothing covers it.
        Ui.Invoke(() => Page.Navigation.PopAsync());
        Ui.WaitIdle();
        Assert.IsType<SettingsPage>(Page);
        Assert.DoesNotContain("(working)", Show());
    }

    [Fact]
    public void DeleteAll_AsksFirst_ThenEmptiesTheFolders_AndTheStoredVersions()
    {
        Stored(null, "demo");
        WriteFile(Path.Combine(Data, "Zips", "demo", "demo-1.zip"), "zip");
        Start();
        Do($"click {N("", "Delete all presentations")}");
        Answer("no");
        Assert.True(File.Exists(WebFile("demo", "index.html")));

        Do($"click {N("", "Delete all presentations")}");
        Answer("yes");
        Assert.False(Directory.Exists(WebFile("demo")));
        // The Zips folder itself stays; only what it held is removed.
        Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(Data, "Zips")));
        Assert.Equal(0, Settings.GetVersion("demo"));
        Assert.DoesNotContain("Name demo", Show());
    }

    [Fact]
    public void UpdateCheck_ReloadsTheListEvery30SecondsWhileShown()
    {
        using var server = new UpdateServer().With("getInfo.json", Info(("demo", [1])));
        Settings.InfoUrl = server.InfoUrl;
        Start();
        server.With("getInfo.json", Info(("demo", [1]), ("new", [1])));
        var shown = DateTime.Now;
        WaitUntil(() => Show().Contains("Name new"), 45);
        // The list reloads only on the timer, so the new entry must take over 25 seconds to show.
        // The wait allows up to 45 seconds.
        Assert.True(DateTime.Now - shown > TimeSpan.FromSeconds(25));
    }
}
