/*
 * Checks how the app starts. In process, it checks which page Start opens for a stored main
 * presentation. As a separate host process, it checks that Close App ends that process.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;

namespace Presentation_App.Tests;

public class StartTests : AppTests
{
    [Fact]
    public void Start_OpensTheDefaultPresentationWhenItsIndexExists_ElseTheSettingsPage()
    {
        Stored("demo", "demo");
        Start();
        Assert.IsType<PresentationPage>(Page);
        Assert.Contains("web view: " + WebFile("demo.html"), Show());

        // Without its index.html, the main presentation is not opened.
        File.Delete(WebFile("demo", "index.html"));
        Start();
        Assert.IsType<SettingsPage>(Page);
    }

    [Fact]
    public void CloseApp_EndsTheProcessOfTheStartCommand()
    {
        // host.dll runs the app as its own process on the same data folder. It prints its screen
        // on standard output and takes commands on standard input.
        var start = new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "host.dll")])
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            Environment = { ["PRESENTATION_APP_DATA"] = Data },
        };
        using var host = Process.Start(start)!;
        try
        {
            string? line;
            // Output is read until a line names the Close App control, whose number is then
            // clicked.
            while ((line = host.StandardOutput.ReadLine()) != null && !line.Contains("Close App"))
            {
            }

            host.StandardInput.WriteLine("click " + Regex.Match(line!, @"\[(\d+)\] Close App").Groups[1].Value);
            host.StandardInput.Flush();
            Assert.True(host.WaitForExit(30_000), "the app is still running");
            Assert.Equal(0, host.ExitCode);
            Assert.DoesNotContain("==", host.StandardOutput.ReadToEnd());
        }
        finally
        {
            if (!host.HasExited)
                host.Kill();
        }
    }
}
