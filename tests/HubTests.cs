/*
 * Exercises VhubControl against a hub on port 4461: starting and stopping it as a process or as a
 * service, the tray menu, version guessing from a firmware release, and restarting on a changed
 * port. HubTestBase resets the shared Settings before each VhubControl is built. After each test
 * it stops the hub, answers the exit box when a process hub was running, and waits for the hub to
 * go down. Tests poll with WaitFor because start and stop results are not checked as immediate.
 * The assembly attribute runs tests one at a time, since they share Settings.Default, process
 * environment variables and Application.OpenForms.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using VirtualHub_Control_Panel;
using VirtualHub_Control_Panel.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A VhubControl on port 4461; the hub stand-in runs from bin/ under the working folder, as
    /// for the program. Each test ends with the hub stopped.
    /// </summary>
    public abstract class HubTestBase : IDisposable
    {
        protected readonly NotifyIcon notifyIcon = new NotifyIcon();
        protected readonly VhubControl hub;

        protected HubTestBase()
        {
            // xUnit builds a new instance per test, so every test starts with port 4461 and no log
            // file, even after RestartRunsTheHubOnTheNewPort set 4462.
            Settings.Default.port = 4461;
            Settings.Default.logfile = "";
            hub = new VhubControl(notifyIcon);
            hub.UpdateState();
        }

        public void Dispose()
        {
            // Read before stopping, because IsRunning turns false afterwards. Only a process hub
            // raises the exit box, so a service hub or an already stopped hub skips it.
            bool process = hub.IsRunning() && !hub.IsService();
            hub.StopVirtualHub();
            if (process)
            {
                AnswerExitBox();
            }
            Assert.True(WaitFor(() => !hub.IsRunning()));
        }

        protected static bool WaitFor(Func<bool> condition)
        {
            // Up to 100 checks with 100 ms sleeps, about ten seconds. The final evaluation in the
            // return still counts a condition that turned true after the last sleep.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            return condition();
        }

        /// <summary>
        /// Under Mono a killed hub exits with code 137, where Windows gives -1, so the exit handler
        /// reports each stop of a process hub in a box; this answers it as the user would.
        /// </summary>
        protected static void AnswerExitBox()
        {
            Form box = null;
            // The assignment inside the lambda keeps the found form, so it can be closed once the
            // poll succeeds.
            Assert.True(WaitFor(() => (box = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Text == "VirtualHub Terminated Unexpectedly")) != null));
            // Invoke runs Close on the thread that owns the box, which need not be the test
            // thread.
            box.Invoke((Action)box.Close);
        }

        protected bool Answers()
        {
            try
            {
                // A reply containing "VirtualHub" counts as up; a WebException, such as a refused
                // connection before start, counts as not answering.
                return hub.VhubRequest("/").Contains("VirtualHub");
            }
            catch (WebException)
            {
                return false;
            }
        }
    }

    public class HubTests : HubTestBase
    {
        [Fact]
        public void StartsAndStopsAsProcess()
        {
            string log = Path.GetTempFileName();
            // Set before starting so the hub writes to this file; the "GET /" check then finds the
            // request that Answers made.
            Settings.Default.logfile = log;
            hub.StartVirtualHub();
            Assert.Equal("VirtualHub Started", notifyIcon.BalloonTipText);
            Assert.True(WaitFor(Answers));
            Assert.True(hub.IsRunning());
            Assert.Contains("GET /", File.ReadAllText(log));

            hub.StopVirtualHub();
            Assert.True(WaitFor(() => !hub.IsRunning()));
            // The box is answered here, so Dispose sees no running process hub and does not wait
            // for a second box.
            AnswerExitBox();
            Assert.True(WaitFor(() => notifyIcon.BalloonTipText == "VirtualHub Stopped"));
        }

        [Fact]
        public void RetriesWithoutYWhenTheHubRejectsIt()
        {
            Environment.SetEnvironmentVariable("VHUB_NO_Y_OPTION", "1");
            try
            {
                hub.StartVirtualHub();
                Assert.True(WaitFor(Answers));
            }
            finally
            {
                // Cleared in finally so later tests start without the variable, even when an
                // assertion fails.
                Environment.SetEnvironmentVariable("VHUB_NO_Y_OPTION", null);
            }
        }

        [Fact]
        public void StartsAndStopsAsService()
        {
            // The hub is installed as a service here and removed at the end, so Dispose finds a
            // stopped, non-service hub.
            hub.InstallService(true);
            Assert.True(hub.IsService());
            hub.StartVirtualHub();
            Assert.True(WaitFor(Answers));
            Assert.True(hub.IsRunning());
            hub.StopVirtualHub();
            Assert.False(hub.IsRunning());
            hub.InstallService(false);
            Assert.False(hub.IsService());
        }

        [Fact]
        public void MenuOffersStartOrStop()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            hub.BuildContextMenu(menu);
            // While stopped, item 0 is disabled and item 2 offers to start.
            Assert.False(menu.Items[0].Enabled);
            Assert.Equal("&Start VirtualHub", menu.Items[2].Text);

            menu.Items[2].PerformClick();
            Assert.True(WaitFor(Answers));
            // The menu is rebuilt so its items reflect the hub that the click started.
            hub.BuildContextMenu(menu);
            Assert.True(menu.Items[0].Enabled);
            Assert.Equal("&Stop VirtualHub", menu.Items[2].Text);
        }

        [Theory]
        [InlineData("130000", "1.12.10000")]
        [InlineData("5000", "1.10.5000")]
        public void GuessesTheHubVersion(string release, string version)
        {
            Environment.SetEnvironmentVariable("VHUB_FIRMWARE_RELEASE", release);
            try
            {
                hub.StartVirtualHub();
                Assert.True(WaitFor(Answers));
                hub.IsRunning();
                Assert.Equal(version, hub.GuessVhubVersion());
            }
            finally
            {
                Environment.SetEnvironmentVariable("VHUB_FIRMWARE_RELEASE", null);
            }
        }

        [Fact]
        public void RestartRunsTheHubOnTheNewPort()
        {
            hub.StartVirtualHub();
            Assert.True(WaitFor(Answers));
            // Changed after start, so Restart must stop the 4461 hub, raising the exit box, and
            // bring it back on 4462, where Answers then polls.
            Settings.Default.port = 4462;
            hub.Restart();
            AnswerExitBox();
            Assert.True(WaitFor(Answers));
        }
    }
}
