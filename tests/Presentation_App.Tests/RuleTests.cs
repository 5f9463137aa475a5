/*
 * Checks rules the app applies without its screen: how the API URL is classed and cut, which HTML
 * file of a presentation is opened, that text is read unchanged, and which versions a settings row
 * offers.
 */
using Presentation_App.Business;
using Presentation_App.Helpers;
using Presentation_App.ViewModel;
using Xunit;

namespace Presentation_App.Tests;

public class RuleTests : AppTests
{
    /// <summary>
    /// An empty URL counts as web and yields a default server folder. A bare file name has no
    /// folder to cut, so it comes back unchanged.
    /// </summary>
    [Theory]
    [InlineData("https://a.example/x/getInfo.json", true, "https://a.example/x")]
    [InlineData("/data/getInfo.json", false, "/data")]
    [InlineData("getInfo.json", false, "getInfo.json")]
    [InlineData("", true, "https://files.example/server")]
    public void InfoUrl_IsWebOnlyForHttp_AndLosesItsFileName(string url, bool isWeb, string withoutFile)
    {
        Settings.InfoUrl = url;
        Assert.Equal(isWeb, Settings.InfoUrlIsWeb);
        Assert.Equal(withoutFile, Settings.InfoUrlWithoutFile);
    }

    [Fact]
    public void HtmlFile_InTheHtmlFolderComesFirst_ThenAtTheTop_ElseNone()
    {
        Assert.Null(DirectoryManager.GetHtmlFile("demo"));
        WriteFile(WebFile("demo", "index.html"), "top");
        Assert.Equal("index.html", DirectoryManager.GetHtmlFile("demo"));
        WriteFile(WebFile("demo", "html", "index.html"), "html");
        Assert.Equal(Path.Combine("html", "index.html"), DirectoryManager.GetHtmlFile("demo"));
    }

    [Fact]
    public void ReadAllText_KeepsTheLineBreaks()
    {
        var file = Path.Combine(Data, "two-lines.txt");
        WriteFile(file, "first\r\nsecond\n");
        Assert.Equal("first\r\nsecond\n", FileHelper.ReadAllText(file));
    }

    /// <summary>
    /// The versions are listed unordered: 3 at 307 KB, 1 at 1024 KB and 2 at 2048 KB. Loaded 0
    /// offers all three, 3379 KB, shown as 3 MB. Loaded 2 offers only version 3, 307 KB, shown as
    /// 0.3 MB. Loaded 3 offers none and leaves the size number empty.
    /// </summary>
    [Theory]
    [InlineData(0, true, false, "3 MB", new[] { 1, 2, 3 })]
    [InlineData(2, false, true, "0.3 MB", new[] { 3 })]
    [InlineData(3, false, false, " MB", new int[0])]
    public void Row_OffersDownloadOrUpdateOfTheVersionsAboveTheLoadedOne(int loaded, bool download, bool update, string size, int[] newVersions)
    {
        var stored = new PresentationDataLocal.Presentation
        {
            PresentationId = "demo",
            Name = "Demo",
            VersionLoaded = loaded,
            Versions = { new VersionInfo { Version = 3, SizeKb = 307 }, new VersionInfo { Version = 1, SizeKb = 1024 }, new VersionInfo { Version = 2, SizeKb = 2048 } },
        };
        // The second argument matches the id, so the row is the main presentation.
        var row = new PresentationSelectorViewModel(stored, "demo");
        Assert.Equal(newVersions, row.NewVersions.Select(v => v.Version).Order());
        Assert.Equal(download, row.ShowLoadButton);
        Assert.Equal(update, row.ShowUpdateButton);
        Assert.Equal(size, row.TotalUpdateSize);
        Assert.True(row.IsMainPresentation);
    }
}
