/*
 * Each appearance binds a new LoginViewModel and marks it shown, and each disappearance unbinds it
 * and marks it hidden, so WindowIsShown follows the page's visibility.
 */
using Presentation_App.ViewModel;

namespace Presentation_App;

public partial class LoginPage : ContentPage
{
    private LoginViewModel ViewModel =>
        BindingContext as LoginViewModel;

    public LoginPage()
    {
        InitializeComponent();
        NavigationPage.SetHasNavigationBar(this, false);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        var viewModel = new LoginViewModel();
        BindingContext = viewModel;
        viewModel.WindowIsShown = true;

        Password.Focus();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Captured before BindingContext is cleared, because the ViewModel property reads
        // BindingContext and would then return null.
        var viewModel = ViewModel;

        BindingContext = null;

        if (viewModel != null)
            viewModel.WindowIsShown = false;
    }

    void PasswordCompleted(
            object sender,
            EventArgs e)
    {
        // Runs when the password entry completes and uses the view model bound in OnAppearing.
        ViewModel.CheckPassword();
    }
}
