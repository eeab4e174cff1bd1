/*
 * Runs the same sign-in flow as LoginControl in a different layout. It prefills the username from
 * the licensing service, and each button click raises OnLogin with the entered credentials,
 * setting OkClicked only for LoginButton. Unlike LoginControl, its constructor leaves DataContext
 * unchanged.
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
    /// Interaction logic for LoginControlMelrivex.xaml
    /// </summary>
    internal partial class LoginControlMelrivex : UserControl, ILoginControl
    {
        public string ForgottenPassword
        {
            get
            {
                return AppState.Settings.AppSettings.Settings["siteBaseUrl"].Value + @"/forgottenpassword";
            }
        }
        public LoginControlMelrivex()
        {
            InitializeComponent();
            UsernameText.Text = AppState.LicensingService.LastLoggedInEmail;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var args = new LoginControlEventArgs()
            {
                Username = this.UsernameText.Text,
                Password = this.PasswordText.Password
            };

            if (object.Equals(sender, LoginButton))
            {
                args.OkClicked = true;
            }

            if (OnLogin != null)
            {
                // Subscribers get the password as plain text read from the PasswordBox.
                OnLogin(this, args);
            }
        }

        public event LoginControlEventHandler OnLogin;

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The link opens in the system's default handler rather than inside this window.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
