using System;
using System.IO;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;
namespace Workpapers.Tests.Identity
{
    class FileSink : ILogEventSink { public void Emit(LogEvent e) { File.AppendAllText("/tmp/idlog3.txt", DateTime.Now.ToString("HH:mm:ss.fff ") + e.RenderMessage() + " " + e.Exception + "\n"); } }
    public class DebugTmp : IClassFixture<WorkpapersServer>
    {
        WorkpapersServer _s; public DebugTmp(WorkpapersServer s) { _s = s; DesktopAuthClientTests.UseBrowser("/tmp/dbgbrowser"); }
        [Fact] public async System.Threading.Tasks.Task Dbg()
        {
            if (Environment.GetEnvironmentVariable("IDDEBUG") == null) return;
            Log.Logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.Sink(new FileSink()).CreateLogger();
            var c = new IxsaLia.Identity.DesktopClient.AuthClient(_s.BaseUrl, "smart-workpapers", "openid profile email offline_access", "dbg" + Guid.NewGuid(), true);
            var d = await c.SignInAsync();
            File.AppendAllText("/tmp/idlog3.txt", "SIGNED IN " + d.IsLoggedIn + "\n");
            var t = c.LogoutAsync(true);
            await System.Threading.Tasks.Task.WhenAny(t, System.Threading.Tasks.Task.Delay(15000));
            File.AppendAllText("/tmp/idlog3.txt", "LOGOUT " + t.Status + "\n");
        }
    }
}
