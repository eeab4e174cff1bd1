/*
 * Implements OidcClient's browser hook by sending each login or logout URL to the system browser
 * through LoginMessageBox. Login runs the listener work on a thread-pool task while the box is
 * shown modally on the calling thread, so the user can cancel. Logout waits for the redirect only
 * when the end-session URL carries an ID token. Otherwise it opens the URL and reports success at
 * once. The form is destroyed before each return.
 */
using IdentityModel.OidcClient.Browser;

using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace IxsaLia.Identity.DesktopClient
{
    internal class SystemBrowser : IBrowser
    {
        /// <summary>
        /// The loopback redirect URI, also used as the HttpListener prefix.
        /// </summary>
        internal readonly string RedirectUri;
        private readonly string _responseHtml;

        internal SystemBrowser(string redirectUri, string responseHtml)
        {
            RedirectUri = redirectUri;
            _responseHtml = responseHtml;
        }

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken)
        {
            var frm = LoginMessageBox.Create("Please complete log in on the browser.", "Login");
            BrowserResult result;
            // An "endsession" URL means logout; any other URL is a login.
            if (options.StartUrl.Contains("endsession"))
            {
                if (options.StartUrl.Contains("id_token"))
                {
                    // Creating the form installed a WinForms context on this thread that nothing
                    // pumps, so the continuation must not return to it.
                    result = await frm.PerformLogoutAsync(options, RedirectUri, _responseHtml).ConfigureAwait(false);
                }
                else
                {
                    // No redirect is awaited here, so success is reported as soon as the browser
                    // is opened.
                    LoginMessageBox.OpenBrowser(options.StartUrl);
                    frm.Destroy();
                    return new BrowserResult
                    {
                        ResultType = BrowserResultType.Success,
                        Response = "Success"
                    };
                }
            }
            else
            {
                // PerformLoginAsync blocks on wait handles. Starting it on the thread pool lets
                // ShowDialog run the UI and its Cancel button on this thread.
                var task = Task.Run(() => frm.PerformLoginAsync(options, RedirectUri, _responseHtml));
                var dlgResult = frm.ShowDialog();
                // Both a user Cancel and a login that ended in error close the dialog with Cancel.
                if (dlgResult == DialogResult.Cancel)
                {
                    frm.Destroy();
                    return new BrowserResult
                    {
                        ResultType = BrowserResultType.UserCancel,
                        Error = "Login cancelled."
                    };
                }

                result = await task;
            }

            frm.Destroy();
            return result;
        }
    }
}
