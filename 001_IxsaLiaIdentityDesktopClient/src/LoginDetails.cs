/*
 * Immutable outcome of a sign-in attempt: success flag, status or error message, and the text to
 * show for the user.
 */
namespace IxsaLia.Identity.DesktopClient
{
    public class LoginDetails
    {
        public bool IsLoggedIn { get; }
        public string LoginMessage { get; }
        public string UserDisplay { get; }

        public LoginDetails(bool isLoggedIn, string loginMessage, string userDisplay)
        {
            IsLoggedIn = isLoggedIn;
            LoginMessage = loginMessage;
            UserDisplay = userDisplay;
        }
    }
}
