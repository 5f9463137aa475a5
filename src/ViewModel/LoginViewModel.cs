/*
 * Backs the login page: each property setter raises PropertyChanged only when the value changes.
 * The OK command hands Password to Login.CheckPassword and copies the result into Error and
 * ShowError, while the cancel command goes straight back through Login.NavigateBackToPresentation.
 * Setting WindowIsShown to true starts a one-second dispatcher timer that counts TimeLeft down
 * from SecondsShown and, at zero, leaves the page by the same navigation as cancel.
 */
using Presentation_App.Business;
using System.ComponentModel;
using System.Windows.Input;

namespace Presentation_App.ViewModel
{
    /// <summary>
    /// Checks the password of the login page and counts down the time the page stays open.
    /// </summary>
    public class LoginViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// With one tick a second, TimeLeft goes 60, 59, … and reaches 0 on the 60th tick, so the
        /// page stays open about a minute.
        /// </summary>
        private const int SecondsShown = 60;

        private string password;
        public string Password
        {
            get => password;
            set {
                // Ordinal comparison, so a change of letter case alone counts as a change and
                // raises PropertyChanged.
                if (string.Equals(password, value, StringComparison.Ordinal)) return;
                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        private string error;
        public string Error
        {
            get => error;
            set {
                if (string.Equals(error, value, StringComparison.Ordinal)) return;
                error = value;
                OnPropertyChanged(nameof(Error));
            }
        }

        private bool showError;
        public bool ShowError
        {
            get => showError;
            set {
                if (showError == value) return;
                showError = value;
                OnPropertyChanged(nameof(ShowError));
            }
        }

        private int timeLeft;
        public int TimeLeft
        {
            get => timeLeft;
            set {
                if (timeLeft == value) return;
                timeLeft = value;
                OnPropertyChanged(nameof(TimeLeft));
            }
        }

        private bool windowIsShown;
        /// <summary>
        /// True starts the countdown from 60 s, false stops it.
        /// </summary>
        public bool WindowIsShown
        {
            get => windowIsShown;
            set {
                // Setting true while already true returns here, so the countdown is not restarted;
                // only false then true starts it again from 60.
                if (windowIsShown == value) return;
                windowIsShown = value;
                if (windowIsShown) StartCountdown();
                else CountdownTimer?.Stop();
            }
        }

        public ICommand OkClickedCommand { get; }
        public ICommand CancelClickedCommand { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        public LoginViewModel()
        {
            OkClickedCommand = new Command(CheckPassword);
            // Cancel and the end of the countdown both leave the page through this same call.
            CancelClickedCommand = new Command(Login.NavigateBackToPresentation);
        }

        /// <summary>
        /// A correct password navigates to the settings page inside Login.CheckPassword.
        /// </summary>
        public void CheckPassword()
        {
            var result = Login.CheckPassword(Password);
            // Error takes whatever text the result carries, also on success; ShowError alone
            // decides whether it is visible.
            Error = result.Error;
            ShowError = !result.Ok;
        }

        IDispatcherTimer CountdownTimer;
        private void StartCountdown()
        {
            TimeLeft = SecondsShown;
            // A new timer is made on each start; the previous one was stopped when WindowIsShown
            // went false.
            CountdownTimer = Application.Current.Dispatcher.CreateTimer();
            CountdownTimer.Interval = TimeSpan.FromSeconds(1);
            CountdownTimer.Tick += (s, e) =>
            {
                TimeLeft--;
                // TimeLeft is decremented before the check, so the tick that brings it from 1 to 0
                // falls through to stop and navigate.
                if (TimeLeft > 0) return;

                // Time is up: leave the page as the X button does.
                CountdownTimer.Stop();
                Login.NavigateBackToPresentation();
            };
            CountdownTimer.Start();
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
