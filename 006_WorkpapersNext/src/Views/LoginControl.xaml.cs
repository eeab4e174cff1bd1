/*
 * Collects a username and password for sign-in and passes them to any subscriber of OnLogin,
 * together with whether the login button or some other button was pressed. The username box is
 * prefilled with the last logged-in email from the licensing service. The control is its own data
 * context so its XAML can bind to ForgottenPassword. LoginControlEventArgs, its delegate and
 * ILoginControl let callers handle both login views the same way.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

using Workpapers.Next.Common;

namespace Workpapers.Next.Views
{
    /// <summary>
    /// Interaction logic for LoginControl.xaml
    /// </summary>
    internal partial class LoginControl : UserControl, ILoginControl
    {
        public string ForgottenPassword
        {
            get
            {
                // The configured siteBaseUrl is joined to a fixed path as is, so a base that
                // already ends in a slash yields a doubled slash.
                return AppState.Settings.AppSettings.Settings["siteBaseUrl"].Value + @"/forgottenpassword";
            }
        }
        public LoginControl()
        {
            InitializeComponent();
            UsernameText.Text = AppState.LicensingService.LastLoggedInEmail;
            this.DataContext = this;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var args = new LoginControlEventArgs()
            {
                Username = this.UsernameText.Text,
                Password = this.PasswordText.Password
            };

            // Any other button wired to this handler still raises the event, but with OkClicked
            // left false.
            if (object.Equals(sender, LoginButton))
            {
                args.OkClicked = true;
            }

            if (OnLogin != null)
            {
                OnLogin(this, args);
            }
        }

        public event LoginControlEventHandler OnLogin;

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled keeps WPF from also trying to navigate inside the app.
            e.Handled = true;
        }
    }

    internal class LoginControlEventArgs
    {
        public bool OkClicked { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    internal delegate void LoginControlEventHandler(object sender, LoginControlEventArgs args);

    internal interface ILoginControl
    {
        event LoginControlEventHandler OnLogin;
    }
}
