using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using UpdateAppLibrary;
using VirtualHub_Control_Panel;
using VirtualHub_Control_Panel.Properties;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Serves the release list where the tests' App.config points ReleaseListUrl.
    /// </summary>
    public class ReleaseTests : IDisposable
    {
        private readonly HttpListener server = new HttpListener();
        private string releaseList = "[{\"version\":1000},{\"version\":1250},{\"version\":1300,\"pub_ver\":\"1.11.2\"}]";

        public ReleaseTests()
        {
            // Reset per instance because the tests change both settings and Settings.Default is
            // shared.
            Settings.Default.checkUpdate = true;
            Settings.Default.IgnoreRevBellow = 0;
            server.Prefixes.Add("http://127.0.0.1:8471/");
            server.Start();
            Task.Run(() =>
            {
                while (server.IsListening)
                {
                    // Blocks until a request arrives. Once Dispose closes the listener the call
                    // fails and the task ends.
                    HttpListenerContext context = server.GetContext();
                    // Read on each request, so assigning releaseList changes the next reply
                    // without restarting the listener.
                    byte[] body = Encoding.UTF8.GetBytes(releaseList);
                    if (context.Request.Url.AbsolutePath != "/VirtualHub/MSI.json")
                    {
                        context.Response.StatusCode = 404;
                    }
                    // The body is written even with a 404 status.
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            server.Close();
        }

        [Fact]
        public void FindsTheNewestReleaseAboveTheBuildAndTheIgnoredBuild()
        {
            NotifyIcon notifyIcon = new NotifyIcon();
            YAppReleaseManager manager = new VhubControl(notifyIcon).AppReleaseManager;
            Assert.Equal("New VirtualHub", notifyIcon.BalloonTipTitle);
            Assert.Equal(1300, manager.CheckLatestRelease().version);

            // 1250 is above the build but not above the ignored build; 1200 is below the build.
            Settings.Default.IgnoreRevBellow = 1300;
            Assert.Null(manager.CheckLatestRelease());
            Settings.Default.IgnoreRevBellow = 0;
            releaseList = "[{\"version\":1200}]";
            Assert.Null(manager.CheckLatestRelease());
            // A body that is not a JSON list yields null rather than an exception.
            releaseList = "not a list";
            Assert.Null(manager.CheckLatestRelease());

            releaseList = "[{\"version\":1300}]";
            Settings.Default.checkUpdate = false;
            // With checks turned off the result is null, though 1300 is above the build and
            // nothing is ignored.
            Assert.Null(manager.CheckLatestRelease());
            Settings.Default.checkUpdate = true;
            server.Stop();
            // After Stop the request fails, and the failure also yields null.
            Assert.Null(manager.CheckLatestRelease());
        }

        [Fact]
        public void PeriodicCheckSignalsANewRelease()
        {
            ManualResetEventSlim signaled = new ManualResetEventSlim();
            CancellationTokenSource cancel = new CancellationTokenSource();
            // Polls every 50 ms; the event must be set within five seconds. Cancelling afterwards
            // stops further checks.
            new VhubControl(new NotifyIcon()).AppReleaseManager.StartPeriodicTask(signaled.Set, TimeSpan.FromMilliseconds(50), cancel.Token);
            Assert.True(signaled.Wait(5000));
            cancel.Cancel();
        }

        [Fact]
        public void CheckForUpdatesOpensTheWindowThatIgnoresTheVersionAndTurnsChecksOff()
        {
            Form1 configure = new Form1 { VHubManager = new VhubControl(new NotifyIcon()) };
            configure.Show();
            ((Button)configure.Controls["checkUpdatesButton"]).PerformClick();
            configure.Close();
            // Form1 is closed first, so the open NewReleaseForm is left behind, and Single
            // requires exactly one.
            Form window = Application.OpenForms.OfType<NewReleaseForm>().Single();
            ((CheckBox)window.Controls["checkUpdateCheckBox"]).Checked = false;
            // Unchecking the box writes the setting at once, before the window closes.
            Assert.False(Settings.Default.checkUpdate);
            ((Button)window.Controls["ignoreButton"]).PerformClick();
            // Ignoring stores the offered version, 1300, so later checks skip it, and the click
            // also closes the window.
            Assert.Equal(1300, Settings.Default.IgnoreRevBellow);
            Assert.Empty(Application.OpenForms.OfType<NewReleaseForm>());
        }
    }
}
