using System;
using System.IO;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;
namespace Workpapers.Tests.Identity
{
    class FileSink : ILogEventSink { public void Emit(LogEvent e) { File.AppendAllText("/tmp/idlog.txt", e.RenderMessage() + " " + e.Exception + "\n"); } }
    public class DebugTmp : IClassFixture<WorkpapersServer>
    {
        WorkpapersServer _s; public DebugTmp(WorkpapersServer s) { _s = s; DesktopAuthClientTests.UseBrowser(s.BrowserFolder); }
        [Fact] public async System.Threading.Tasks.Task Dbg()
        {
            Log.Logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.Sink(new FileSink()).CreateLogger();
            File.AppendAllText("/tmp/idlog.txt", "PATH=" + Environment.GetEnvironmentVariable("PATH") + "\n");
            var c = new IxsaLia.Identity.DesktopClient.AuthClient(_s.BaseUrl, "smart-workpapers", "openid profile email offline_access", "dbg" + Guid.NewGuid(), true);
            var t = typeof(IxsaLia.Identity.DesktopClient.LoginMessageBox);
            var frm = t.GetMethod("Create", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Static).Invoke(null, new object[]{"m","t"});
            var url = _s.BaseUrl + "/connect/authorize?response_type=code&state=abc&client_id=x&scope=openid&redirect_uri=http%3A%2F%2Flocalhost%3A43111%2F";
            var task = (System.Threading.Tasks.Task<IdentityModel.OidcClient.Browser.BrowserResult>)t.GetMethod("PerformLoginAsync", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).Invoke(frm, new object[]{ new IdentityModel.OidcClient.Browser.BrowserOptions(url, "http://localhost:43111/"), "http://localhost:43111/", "<html>{0}</html>"});
            var r = await task;
            File.AppendAllText("/tmp/idlog.txt", "RESULT " + r.ResultType + " " + r.Error + " " + r.Response + "\n");
            var d = await c.SignInAsync();
            Assert.True(d.IsLoggedIn, d.LoginMessage);
        }
    }
}
