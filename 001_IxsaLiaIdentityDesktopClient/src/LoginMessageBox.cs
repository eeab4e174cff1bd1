using IdentityModel.OidcClient.Browser;

using Serilog;

using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace IxsaLia.Identity.DesktopClient
{
    /// <summary>
    /// A borderless dialog shown during the browser round trip. It owns the loopback HttpListener
    /// that receives the callback.
    /// </summary>
    public sealed class LoginMessageBox : Form
    {
        private readonly Panel _plHeader = new Panel();
        private readonly Panel _plBody = new Panel();
        private readonly Panel _plFooter = new Panel();

        private readonly Label _lblTitle;
        private readonly Label _lblMessage;
        private readonly FlowLayoutPanel _flpButtons = new FlowLayoutPanel();

        private HttpListener _listener;
        private HttpListenerContext _context;

        private ManualResetEvent _waiter;
        private string _error;

        private const string LoginMessage = "Successfully Logged In";
        private const string LogoutMessage = "Successfully Logged Out";
        private const string ErrorMessage = "An errror has occured. Please try again.";

        private LoginMessageBox()
        {
            FormBorderStyle = FormBorderStyle.None;
            BackColor = Color.White;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowIcon = false;

            Width = 400;
            Height = 200;

            _lblTitle = new Label
            {
                Font = new Font("Open Sans", 10.0f, FontStyle.Bold),
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft
            };

            _lblMessage = new Label
            {
                Font = new Font("Open Sans", 10.0f),
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                AutoSize = false,
                Padding = new Padding(0, 25, 0, 0)
            };

            _flpButtons.FlowDirection = FlowDirection.RightToLeft;
            _flpButtons.Dock = DockStyle.Fill;

            _plHeader.Dock = DockStyle.Top;
            _plHeader.Padding = new Padding(20);
            _plHeader.Height = 60;
            _plHeader.Controls.Add(_lblTitle);

            _plBody.Dock = DockStyle.Fill;
            _plBody.Padding = new Padding(20);
            _plBody.Controls.Add(_lblMessage);

            _plFooter.Dock = DockStyle.Bottom;
            _plFooter.BackColor = Color.FromArgb(240, 240, 240);
            _plFooter.Padding = new Padding(10);
            _plFooter.Height = 60;
            _plFooter.Controls.Add(_flpButtons);

            Controls.Add(_plHeader);
            Controls.Add(_plBody);
            Controls.Add(_plFooter);
        }

        internal static LoginMessageBox Create(string message, string title = null)
        {
            var frm = new LoginMessageBox();
            frm.Init(message, title);
            return frm;
        }

        internal async Task<BrowserResult> PerformLoginAsync(BrowserOptions options, string redirectUri, string responseHtml)
        {
            if (_listener == null)
            {
                _listener = new HttpListener();
                _listener.Prefixes.Add(redirectUri);
            }

            _listener.Start();
            Log.Debug("Listening on {ListenerUri}", redirectUri);
            _waiter = new ManualResetEvent(false);
            _error = null;
            // The listener must be waiting before the browser opens, or a fast redirect would
            // arrive with nothing listening.
            var hSignal = _listener.BeginGetContext(GetContextCallBack, _listener);
            using (OpenBrowser(options.StartUrl))
            {
                BrowserResult result;
                try
                {
                    // This blocks the calling thread until a request arrives. SystemBrowser runs
                    // it on a pool thread so the dialog stays responsive.
                    hSignal.AsyncWaitHandle.WaitOne();
                    // This second wait only ends when the callback accepts the request. If the
                    // listener was stopped, it never ends, and only Cancel releases the caller.
                    _waiter.WaitOne();
                    _waiter.Dispose();
                    _waiter = null;
                    // The whole query string is returned as the response, and OidcClient reads the
                    // code and state from it.
                    string authCode = _context.Request.Url.Query;
                    if (string.IsNullOrWhiteSpace(authCode) || _error != null)
                    {
                        // responseHtml is a format string with one {0} placeholder, so literal
                        // braces in it must be doubled.
                        responseHtml = string.Format(responseHtml, ErrorMessage);
                        await SendResponseAsync(_context.Response, responseHtml);
                        result = new BrowserResult
                        {
                            ResultType = BrowserResultType.UnknownError,
                            Error = _error ?? "Empty response."
                        };
                    }
                    else
                    {
                        responseHtml = string.Format(responseHtml, LoginMessage);
                        await SendResponseAsync(_context.Response, responseHtml);
                        result = new BrowserResult
                        {
                            Response = authCode,
                            ResultType = BrowserResultType.Success
                        };
                    }

                    _context = null;
                }
                catch (Exception ex)
                {
                    result = new BrowserResult
                    {
                        ResultType = BrowserResultType.UnknownError,
                        Error = ex.Message
                    };
                }

                if (result.IsError)
                {
                    // Setting DialogResult from this pool thread is what closes the modal dialog.
                    DialogResult = DialogResult.Cancel;
                    return result;
                }

                DialogResult = DialogResult.OK;
                return result;
            }
        }

        internal async Task<BrowserResult> PerformLogoutAsync(BrowserOptions options, string redirectUri, string responseHtml)
        {
            if (_listener == null)
            {
                _listener = new HttpListener();
                _listener.Prefixes.Add(redirectUri);
            }

            _listener.Start();
            Log.Debug("Listening on {ListenerUri}", redirectUri);
            _waiter = new ManualResetEvent(false);
            _error = null;
            var result = _listener.BeginGetContext(GetContextCallBack, _listener);
            using (OpenBrowser(options.StartUrl))
            {
                BrowserResult brResult;
                try
                {
                    // A browser that never returns ends the wait after the logout's browser
                    // timeout, and the listener is stopped when the form is destroyed.
                    if (!result.AsyncWaitHandle.WaitOne(options.Timeout))
                    {
                        throw new TimeoutException("The browser did not return from logout.");
                    }

                    _waiter.WaitOne();
                    _waiter.Dispose();
                    _waiter = null;
                    if (_error != null)
                    {
                        responseHtml = string.Format(responseHtml, ErrorMessage);
                        await SendResponseAsync(_context.Response, responseHtml);
                        throw new Exception(_error);
                    }

                    responseHtml = string.Format(responseHtml, LogoutMessage);
                    // As in SystemBrowser, the continuation must not return to this thread's
                    // unpumped WinForms context.
                    await SendResponseAsync(_context.Response, responseHtml).ConfigureAwait(false);
                    _context = null;
                    brResult = new BrowserResult
                    {
                        Response = "Successfully logged out.",
                        ResultType = BrowserResultType.Success
                    };
                }
                catch (Exception ex)
                {
                    brResult = new BrowserResult
                    {
                        ResultType = BrowserResultType.UnknownError,
                        Error = ex.Message
                    };
                }

                return brResult;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when a request arrives. Errors sent back by the server are
        /// recorded in _error; a stopped or disposed listener leaves _waiter unset.
        /// </summary>
        private void GetContextCallBack(IAsyncResult result)
        {
            var listener = (HttpListener)result.AsyncState;
            try
            {
                var ctx = listener.EndGetContext(result);
                if (ctx.Request.QueryString.AllKeys.Contains("error"))
                {
                    _error = ctx.Request.QueryString["error"] + Environment.NewLine + ctx.Request.QueryString["error_description"];
                }

                _context = ctx;
                _waiter.Set();
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (HttpListenerException)
            {
                return;
            }
        }

        private async Task SendResponseAsync(HttpListenerResponse response, string responseString)
        {
            // UTF-8 bytes are counted, not characters, so ContentLength64 matches what is written.
            byte[] buffer = Encoding.UTF8.GetBytes(responseString);
            response.ContentLength64 = buffer.Length;
            response.StatusCode = (int)HttpStatusCode.OK;
            response.ContentType = "text/html";
            var output = response.OutputStream;
            await output.WriteAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
            output.Close();
        }

        internal static Process OpenBrowser(string url)
        {
            try
            {
                return Process.Start(new ProcessStartInfo(url));
            }
            catch
            {
                // On Windows, & must be escaped as ^& or cmd treats it as a command separator and
                // cuts the URL short.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    url = url.Replace("&", "^&");
                    return Process.Start(new ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
                }

                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    return Process.Start("xdg-open", url);
                }

                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    return Process.Start("open", url);
                }

                throw;
            }
        }

        private void Init(string message, string title)
        {
            _lblMessage.Text = message;
            _lblTitle.Text = title;
            InitButtons();
        }

        private void InitButtons()
        {
            AddButton("Cancel");
        }

        /// <summary>
        /// Cancel stops the listener, which makes the pending EndGetContext fail inside the
        /// callback.
        /// </summary>
        private void ButtonClick(object sender, EventArgs e)
        {
            if (((Button)sender).Text == "Cancel")
            {
                _listener?.Stop();
                _listener = null;
                DialogResult = DialogResult.Cancel;
            }

            Close();
        }

        private void AddButton(string caption)
        {
            var button = new Button();
            button.Text = caption;
            button.Font = new Font("Open Sans", 8.0f);
            button.BackColor = Color.FromArgb(225, 225, 225);
            button.Padding = new Padding(3);
            button.Height = 30;
            button.Click += new EventHandler(ButtonClick);
            _flpButtons.Controls.Add(button);
        }

        /// <summary>
        /// Stops the listener before disposing, so the port is freed even when the dialog was never
        /// shown.
        /// </summary>
        internal void Destroy()
        {
            _listener?.Stop();
            _listener = null;
            Dispose();
        }
    }
}
