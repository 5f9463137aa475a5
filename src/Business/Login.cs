/*
 * Keeps an in-memory login timestamp that stays valid for ten minutes and routes the user to a
 * login or settings page by pushing pages onto the main page's navigation stack. CheckPassword
 * sets the timestamp on success and opens settings, and UpdateLoginTime extends the window.
 */
namespace Presentation_App.Business;

public static class Login
{
    private static DateTime? LastSuccessfulLogin = null;

    public static bool IsLoggedIn
    {
        get
        {
            if (LastSuccessfulLogin != null)
            {
                // Strictly under ten minutes: a login 9.9 minutes ago passes, one exactly 10
                // minutes ago does not.
                if ((DateTime.Now - LastSuccessfulLogin.Value).TotalMinutes < 10)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public static CheckPasswordResult CheckPassword(string password)
    {
        CheckPasswordResult result = new CheckPasswordResult();
        result.Ok = false;

        // Null becomes empty, then trimming and culture-sensitive upper-casing make the check
        // case-insensitive, so " presentation " is accepted.
        password = (password ?? "").Trim().ToUpper();

        if (password == "")
        {
            result.Error = "Please enter the password";
            return result;
        }

        if (password == "PRESENTATIONS" || password == "PRESENTATION" || password == "PRÄSENTATION")
        {
            result.Error = "";
            result.Ok = true;

            LastSuccessfulLogin = DateTime.Now;

            NavigateToSettingsPage();
        }
        else
        {
            result.Error = "Wrong password";
        }

        return result;
    }

    public static void NavigateToLoginOrSettings()
    {
        if (IsLoggedIn)
        {
            NavigateToSettingsPage();
            return;
        }

        NavigateToLogin();
    }

    public static void UpdateLoginTime()
    {
        LastSuccessfulLogin = DateTime.Now;
    }

    public static void NavigateToLogin()
    {
        if (Application.Current != null && Application.Current.MainPage != null)
        {
            // PushAsync is not awaited, so the method returns before navigation completes; without
            // an app or main page nothing happens.
            Application.Current.MainPage.Navigation.PushAsync(new LoginPage());
        }
    }

    public static void NavigateBackToPresentation()
    {
        if (Application.Current != null && Application.Current.MainPage != null)
        {
            // Pushes a new PresentationPage on top rather than returning to an earlier one.
            Application.Current.MainPage.Navigation.PushAsync(new PresentationPage());
        }
    }

    public static void NavigateToSettingsPage()
    {
        if (Application.Current != null && Application.Current.MainPage != null)
        {
            Application.Current.MainPage.Navigation.PushAsync(new SettingsPage());
        }
    }

    public class CheckPasswordResult
    {
        public bool Ok { get; set; }
        public string? Error { get; set; }
    }
}
