/*
 * Opens a draft email for the user, preferring Outlook through COM and falling back to a mailto:
 * URI handed to the system browser. DraftEmail first asks GetOutlook for an application object. If
 * that throws or yields null, the mailto path is used instead. Outlook drafts get recipient and
 * subject, are saved and shown without blocking, and then get the HTML content placed before the
 * item's existing body. Every failure reaching DraftEmail is rethrown wrapped in one exception,
 * and the application reference is released in all cases.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Serilog;
using Workpapers.Next.Common;

namespace Workpapers.Next.Utilities
{
    class EmailUtils
    {
        /// <summary>
        /// Attaches to an Outlook process that is already running; otherwise it starts one through
        /// COM and logs on to its MAPI namespace with empty profile and password strings and
        /// default options. The as-cast on the running object can return null, which DraftEmail
        /// treats the same as having no Outlook.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.Application GetOutlook()
        {
            Microsoft.Office.Interop.Outlook.Application app = null;

            if (Process.GetProcessesByName("OUTLOOK").Length > 0)
            {
                app = Marshal.GetActiveObject("Outlook.Application") as Microsoft.Office.Interop.Outlook.Application;
            }
            else if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // Mono has no COM activation: creating the object aborts the process instead of
                // throwing, so Outlook cannot be started here.
                throw new PlatformNotSupportedException("Outlook cannot be started on this platform.");
            }
            else  //If Outlook is not active, start it
            {

                // The type is resolved from a fixed CLSID. If activation or logon fails, the
                // exception propagates to DraftEmail, which logs it and falls back to mailto.
                Type outlook = Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046"));
                app = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(outlook);
                app.GetNamespace("MAPI").Logon("", "", Missing.Value, Missing.Value);
            }

            return app;
        }

        public void DraftEmail(string to, string subject, TextBuilder body)
        {
            Microsoft.Office.Interop.Outlook.Application app = null;
            try
            {
                try
                {
                    app = GetOutlook();
                }
                catch (Exception e)
                {
                    // Failure to reach Outlook is only logged; app stays null so the mailto
                    // fallback below still runs.
                    Log.Error(e, e.GetBestMessage());
                }

                if (app != null)
                {
                    DraftOutlookEmail(app, to, subject, body);
                }
                else
                {
                    DraftSystemEmail(to, subject, body);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Unable to prepare draft email.", e);
            }
            finally
            {
                ComHelper.ReleaseCom(ref app, "app");
            }
        }

        /// <summary>
        /// The recipient and subject are concatenated into the URI as given; only the body goes
        /// through ToUriString.
        /// </summary>
        private void DraftSystemEmail(string to, string subject, TextBuilder body)
        {
            // create email message (doesn't work for hyperlinks to cannnot include full body text from config)
            Utils.OpenInBrowser(
                "mailto:" + to + "?subject=" + subject + "&body=" + body.ToUriString());
        }

        private void DraftOutlookEmail(Microsoft.Office.Interop.Outlook.Application app, string to, string subject,
            TextBuilder content)
        {
            Microsoft.Office.Interop.Outlook.MailItem mail = null;
            try
            {
                mail = app.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem) as Microsoft.Office.Interop.Outlook.MailItem;
                if (mail == null)
                {
                    throw new Exception("Unable to create mail item in Outlook");
                }
                mail.To = to;
                mail.Subject = subject;

                mail.Save();

                mail.Display(false);
                // The body is written after Display, and the content is prepended, so whatever
                // HTML the item already holds at that point stays below it.
                mail.HTMLBody = content.ToHtmlString() + mail.HTMLBody;
            }
            catch (Exception e)
            {
                // This is wrapped here and again by DraftEmail, so callers see "Unable to prepare
                // draft email." with this exception as its inner exception.
                throw new Exception("Error creating mail item", e);
            }
            finally
            {
                // The mail item is released on every path; the application object belongs to
                // DraftEmail, which releases it.
                ComHelper.ReleaseCom(ref mail, "mail");
            }
        }
    }
}
