/*
 * Holds the HTML page sent back to the browser after a login or logout redirect. It is a composite
 * format string. LoginMessageBox fills {0} with string.Format, using the success or error message.
 * Every literal CSS brace is doubled as {{ }} so formatting emits single braces. A single brace
 * added to the CSS would make string.Format throw a FormatException.
 */
namespace IxsaLia.Identity.DesktopClient
{
    internal static class HtmlResponse
    {
        internal const string AuthResponse = @"<!doctype html>
                <html>
                    <head>
                        <style>
                            .center {{
                                padding-top: 3rem;
                                text-align: center;
                                margin: 0 auto;
                            }}
                            .spacer-md {{
                                height: 1.5rem;
                            }}
                            body {{
                                font-family: ""Open Sans"", sans-serif;
                                font-size: 0.9rem;
                                line-height: 1.5;
                                font-weight: 400;
                                color: #212529;
                            }}
                        </style>
                    </head>
                    <body>
                        <div class=""center"">
                            <img src = ""https://cdn.example/assets/logo.svg"" width=""160"">                            <div class=""spacer-md""></div>
                            <p>
                                <b>{0}</b>
                            </p>
                            <div class=""spacer-md""></div>
                            <p> Please close this tab and return to the application </p>
                        </div>
                    </body>
                </html>";
    }
}
