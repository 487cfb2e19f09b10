/*
 * Tests the Configure window by setting its controls and clicking OK. It then checks the saved
 * settings, the logon Run value, the service state and whether the hub still answers. A third test
 * feeds messages to the application context and checks that the show-me message opens one window
 * and reuses it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using VirtualHub_Control_Panel;
using VirtualHub_Control_Panel.Properties;
using Xunit;

namespace Tests
{
    public class ConfigureTests : HubTestBase
    {
        [Fact]
        public void OkStoresTheFieldsAndRestartsTheHubOnTheNewPort()
        {
            // The hub has to answer before the window opens, so that the OK click leads to a
            // restart.
            hub.StartVirtualHub();
            Assert.True(WaitFor(Answers));
            Form1 form = new Form1 { VHubManager = hub };
            form.Show();
            // The port box starts from the saved setting that Form1_Load copies into it.
            Assert.Equal(4461m, ((NumericUpDown)form.Controls["portUpDown"]).Value);
            string log = Path.GetTempFileName();
            ((NumericUpDown)form.Controls["portUpDown"]).Value = 4463;
            form.Controls["logFileTextBox"].Text = log;
            ((CheckBox)form.Controls["autostartCheckBox"]).Checked = true;
            ((CheckBox)form.Controls["autostartVhubCheckBox"]).Checked = false;
            ((Button)form.Controls["okButton"]).PerformClick();

            AnswerExitBox();
            Assert.Equal(4463, Settings.Default.port);
            Assert.Equal(log, Settings.Default.logfile);
            Assert.False(Settings.Default.autostartVhub);
            // Checking autostart makes OK write the Run value under the current user.
            Assert.NotNull(Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").GetValue("VirtualHub Control Panel"));
            // A hub that answers on the new port and writes requests to the new log file shows
            // that the restart used both new arguments.
            Assert.True(WaitFor(Answers));
            Assert.Contains("GET /", File.ReadAllText(log));
        }

        [Fact]
        public void ServiceBoxInstallsAndRemovesTheService()
        {
            // The second pass removes the service that the first pass installed, so the test
            // expects no service to be installed at the start.
            foreach (bool service in new[] { true, false })
            {
                Form1 form = new Form1 { VHubManager = hub };
                form.Show();
                CheckBox box = (CheckBox)form.Controls["useServiceCheckBox"];
                // The box shows the installed state, so each pass finds the opposite of the value
                // it is about to set.
                Assert.Equal(!service, box.Checked);
                box.Checked = service;
                ((Button)form.Controls["okButton"]).PerformClick();
                Assert.Equal(service, hub.IsService());
            }
        }

        [Fact]
        public void ShowMeMessageOpensOneConfigureWindow()
        {
            Settings.Default.autostartVhub = false;
            CustomApplicationContext context = new CustomApplicationContext(false);
            Message other = Message.Create(IntPtr.Zero, 0x0200, IntPtr.Zero, IntPtr.Zero);
            // A message other than show-me is not consumed.
            Assert.False(context.PreFilterMessage(ref other));

            // Under Mono an exit box of an earlier test can keep that test's window from closing.
            Form1[] earlier = Application.OpenForms.OfType<Form1>().ToArray();
            Message showMe = Message.Create(IntPtr.Zero, NativeMethods.WM_SHOWME, IntPtr.Zero, IntPtr.Zero);
            Assert.True(context.PreFilterMessage(ref showMe));
            Form1 window = Application.OpenForms.OfType<Form1>().Except(earlier).Single();
            // A second show-me message is consumed too, but it brings back the same window instead
            // of opening another one.
            Assert.True(context.PreFilterMessage(ref showMe));
            Assert.Same(window, Application.OpenForms.OfType<Form1>().Except(earlier).Single());
            context.ExitThread();
            // ExitThread closes the window that the context opened.
            Assert.Empty(Application.OpenForms.OfType<Form1>().Except(earlier));
        }
    }
}
