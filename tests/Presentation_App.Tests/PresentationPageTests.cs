/*
 * Covers the presentation page: the hidden button that leads to login or settings, the login
 * page's password check and countdown, and links that hand an address to the system browser. Each
 * test stores demo as the main presentation, so Start opens this page.
 */
using Presentation_App.Business;
using Presentation_App.ViewModel;
using Xunit;

namespace Presentation_App.Tests;

public class PresentationPageTests : AppTests
{
    [Fact]
    public void HiddenButton_HeldThreeSeconds_OpensLogin_OrSettingsWhenLoggedIn_ReleasedEarlyNothing()
    {
        Stored("demo", "demo");
        Start();
        // Every line contains the empty string, so this takes the first (button) on the screen.
        var button = N("", "(button)");
        Do($"press {button}");
        Thread.Sleep(1000);
        Do($"release {button}");
        // This is 3.5 seconds after the press, yet nothing opens, because the button was released
        // after one second.
        Thread.Sleep(2500);
        Ui.WaitIdle();
        Assert.IsType<PresentationPage>(Page);

        Do($"press {button}");
        WaitUntil(() => Page is LoginPage, 5);

        // With a login recorded, the same press leads to settings instead.
        Login.UpdateLoginTime();
        Start();
        Do($"press {N("", "(button)")}");
        WaitUntil(() => Page is SettingsPage, 5);
    }

    [Fact]
    public void Login_ChecksThePassword_XOrTimeUpGoesBack_AndTimeLeftCountsDown()
    {
        Stored("demo", "demo");
        Start();
        Ui.Invoke(Login.NavigateToLogin);
        Ui.WaitIdle();
        Do($"enter {N("", "\"")}");
        Assert.Contains("Please enter the password", Show());
        Do($"type {N("", "\"")} presentations!");
        Do($"click {N("", "Ok")}");
        Assert.Contains("Wrong password", Show());
        Do($"click {N("", "X")}");
        Assert.IsType<PresentationPage>(Page);

        Ui.Invoke(Login.NavigateToLogin);
        Thread.Sleep(1500);
        Assert.Matches(@"Time left:   5[0-9]  s", Show());
        // Setting TimeLeft to 1 lets the countdown run out within the three-second wait.
        Ui.Invoke(() => ((LoginViewModel)Page.BindingContext).TimeLeft = 1);
        WaitUntil(() => Page is PresentationPage, 3);

        Ui.Invoke(Login.NavigateToLogin);
        Ui.WaitIdle();
        // The typed text is accepted even with its trailing space.
        Do($"type {N("", "\"")} Präsentation ");
        Do($"enter {N("", "\"")}");
        Assert.IsType<SettingsPage>(Page);
    }

    [Fact]
    public void ALinkWithExternalUrl_OpensThatAddressInTheSystemBrowser()
    {
        Stored("demo", "demo");
        Start();
        var console = new StringWriter();
        var previous = Console.Out;
        Console.SetOut(console);
        try
        {
            Do("navigate file:///web/demo/index.html?page=2");
            Do("navigate file:///web/demo/index.html?externalurl=https%3A%2F%2Fwww.example.com%2Fa%3Fb%3D1");
        }
        finally
        {
            Console.SetOut(previous);
        }

        // The link without externalurl prints nothing. The one with it prints its decoded address.
        Assert.Equal("System browser opens https://www.example.com/a?b=1", console.ToString().Trim());
    }
}
