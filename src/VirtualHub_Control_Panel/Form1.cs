/*
 * The Configure window: edits the user settings of Properties.Settings (the hub's port and log
 * file, autostarts, the service, the update check) and shows the versions and the hub's
 * configuration file. OK applies and saves them; Cancel closes without change.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace VirtualHub_Control_Panel
{
    public partial class Form1 : Form
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string RunValue = "VirtualHub Control Panel";

        /// <summary>
        /// This must be set before the form is shown, because Form1_Load calls it without a null
        /// check.
        /// </summary>
        public VhubControl VHubManager;

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The service box and the update box show the state reported by VHubManager, not the
        /// stored useservice setting, so an unchanged box means no service change on OK.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            Properties.Settings settings = Properties.Settings.Default;
            portUpDown.Value = settings.port;
            logFileTextBox.Text = settings.logfile;
            autostartVhubCheckBox.Checked = settings.autostartVhub;
            useServiceCheckBox.Checked = VHubManager.IsService();
            autostartCheckBox.Checked = settings.autostart;
            checkUpdateCheckBox.Checked = VHubManager.GetCheckUpdateSettings();
            controlVersionValue.Text = VHubManager.GetVhubControlVersion();
            // GuessVhubVersion reads the cached state, which IsRunning refreshes.
            VHubManager.IsRunning();
            try
            {
                hubVersionValue.Text = VHubManager.GuessVhubVersion();
            }
            catch (Exception ex)
            {
                // A hub that is still starting, or that doesn't answer, leaves the version unknown.
                hubVersionValue.Text = "? (" + ex.Message + ")";
            }
            configFileValue.Text = VHubManager.GuessConfigFile();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Properties.Settings settings = Properties.Settings.Default;
            // The comparison has to happen before the fields are copied into the settings, or it
            // would always be false; for example, changing the port from 4461 to 4463 makes it
            // true.
            bool argsChanged = settings.port != (int)portUpDown.Value || settings.logfile != logFileTextBox.Text;
            settings.port = (int)portUpDown.Value;
            settings.logfile = logFileTextBox.Text;
            settings.autostartVhub = autostartVhubCheckBox.Checked;
            settings.autostart = autostartCheckBox.Checked;
            settings.useservice = useServiceCheckBox.Checked;
            settings.Save();
            // CreateSubKey opens the key for writing and creates it if it is missing.
            using (RegistryKey run = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                if (autostartCheckBox.Checked)
                {
                    // The path is quoted so that a folder name with spaces still reads as a single
                    // command.
                    run.SetValue(RunValue, "\"" + Application.ExecutablePath + "\"");
                }
                else
                {
                    // Passing false means that clearing an entry that was never written does not
                    // throw.
                    run.DeleteValue(RunValue, false);
                }
            }
            VHubManager.SetCheckUpdateSettings(checkUpdateCheckBox.Checked);
            // The checked state is compared with the installed state rather than the old setting,
            // so the service is installed or removed only when they differ.
            if (useServiceCheckBox.Checked != VHubManager.IsService())
            {
                // The service is installed with the new arguments, so no restart follows.
                bool wasRunning = VHubManager.IsRunning();
                // The hub is stopped around the install and started again only if it was running
                // before.
                if (wasRunning)
                {
                    VHubManager.StopVirtualHub();
                }
                VHubManager.InstallService(useServiceCheckBox.Checked);
                if (wasRunning)
                {
                    VHubManager.StartVirtualHub();
                }
            }
            else if (argsChanged)
            {
                // A port or log file change takes effect only through a restart, which is skipped
                // when nothing relevant changed.
                VHubManager.Restart();
            }
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void checkUpdatesButton_Click(object sender, EventArgs e)
        {
            // CheckLatestRelease stores the release that OpenNewReleaseForm shows, so the check
            // has to come first.
            if (VHubManager.AppReleaseManager.CheckLatestRelease() != null)
            {
                VHubManager.AppReleaseManager.OpenNewReleaseForm();
            }
            else
            {
                MessageBox.Show("VirtualHub is up to date.", "VirtualHub Control");
            }
        }
    }
}
