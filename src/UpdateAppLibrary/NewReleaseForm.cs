/*
 * Offers a new release: Install downloads its installer into the temp folder, stops the running
 * application and starts the installer through the shell; "Ignore this version" stores the
 * release's build so that later checks skip it; the check box turns the checks on or off.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace UpdateAppLibrary
{
    /// <summary>
    /// Constructed with the release that the last check kept; nothing is downloaded until Install
    /// is clicked.
    /// </summary>
    public class NewReleaseForm : Form
    {
        private readonly YAppInterface app;
        private readonly YAppRelease release;
        /// <summary>
        /// The installer's address, which OpenNewReleaseForm has already resolved against the
        /// release list's own address.
        /// </summary>
        private readonly Uri link;

        public NewReleaseForm(YAppInterface app, YAppRelease release, Uri link)
        {
            this.app = app;
            this.release = release;
            this.link = link;
            InitializeComponent();
            this.Text = "New " + app.GetAppName();
            this.titleLabel.Text = "A new version of " + app.GetAppName() + " is available.";
            // The "\n" puts the two versions on separate lines, and versionLabel's 36-pixel height
            // leaves room for both.
            this.versionLabel.Text = "Installed version: " + app.GetVersion() + "\nNew version: " + release.pub_ver + " (" + release.date + ")";
            this.whatTextBox.Text = release.what;
            this.checkUpdateCheckBox.Checked = app.GetCheckUpdateSettings();
            // The handler is attached only after the box gets its stored value, so filling the
            // form never writes the setting back.
            this.checkUpdateCheckBox.CheckedChanged += checkUpdateCheckBox_CheckedChanged;
        }

        private void installButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The temp file takes its name from the last segment of the link's path; for
                // example, a link ending in /files/setup.exe becomes setup.exe in the temp folder.
                string installer = Path.Combine(Path.GetTempPath(), Path.GetFileName(link.LocalPath));
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(link, installer);
                }
                // The application is stopped only after the download has succeeded, so a failed
                // download leaves it running.
                app.StopRunningProcess();
                Process.Start(installer);
                Close();
            }
            catch (Exception ex)
            {
                // Any failure in the download, the stop or the start keeps the form open so the
                // user can retry or ignore the release.
                MessageBox.Show(ex.Message, "Unable to install " + app.GetAppName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ignoreButton_Click(object sender, EventArgs e)
        {
            // Later checks skip builds up to the larger of the installed and the ignored build, so
            // newer builds are still offered; for example, with 100 installed and 105 ignored,
            // build 105 is skipped and 106 is shown.
            app.SetBuildNumberToIgnoreSettings(release.version);
            Close();
        }

        private void checkUpdateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The change is saved as soon as the box is toggled, whichever button is clicked
            // afterwards.
            app.SetCheckUpdateSettings(checkUpdateCheckBox.Checked);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// This must run before the constructor sets any control text, because it creates the
        /// controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.versionLabel = new System.Windows.Forms.Label();
            this.whatTextBox = new System.Windows.Forms.TextBox();
            this.checkUpdateCheckBox = new System.Windows.Forms.CheckBox();
            this.installButton = new System.Windows.Forms.Button();
            this.ignoreButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Location = new System.Drawing.Point(12, 9);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(360, 20);
            // 
            // versionLabel
            // 
            this.versionLabel.Location = new System.Drawing.Point(12, 32);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(360, 36);
            // 
            // whatTextBox
            // 
            this.whatTextBox.Location = new System.Drawing.Point(12, 72);
            this.whatTextBox.Multiline = true;
            this.whatTextBox.Name = "whatTextBox";
            this.whatTextBox.ReadOnly = true;
            this.whatTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.whatTextBox.Size = new System.Drawing.Size(360, 100);
            // 
            // checkUpdateCheckBox
            // 
            this.checkUpdateCheckBox.Location = new System.Drawing.Point(12, 180);
            this.checkUpdateCheckBox.Name = "checkUpdateCheckBox";
            this.checkUpdateCheckBox.Size = new System.Drawing.Size(360, 20);
            this.checkUpdateCheckBox.Text = "check for new versions";
            // 
            // installButton
            // 
            this.installButton.Location = new System.Drawing.Point(152, 210);
            this.installButton.Name = "installButton";
            this.installButton.Size = new System.Drawing.Size(90, 25);
            this.installButton.Text = "Install";
            this.installButton.Click += new System.EventHandler(this.installButton_Click);
            // 
            // ignoreButton
            // 
            this.ignoreButton.Location = new System.Drawing.Point(252, 210);
            this.ignoreButton.Name = "ignoreButton";
            this.ignoreButton.Size = new System.Drawing.Size(120, 25);
            this.ignoreButton.Text = "Ignore this version";
            this.ignoreButton.Click += new System.EventHandler(this.ignoreButton_Click);
            // 
            // NewReleaseForm
            // 
            this.ClientSize = new System.Drawing.Size(384, 247);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.whatTextBox);
            this.Controls.Add(this.checkUpdateCheckBox);
            this.Controls.Add(this.installButton);
            this.Controls.Add(this.ignoreButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "NewReleaseForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Label versionLabel;
        private System.Windows.Forms.TextBox whatTextBox;
        private System.Windows.Forms.CheckBox checkUpdateCheckBox;
        private System.Windows.Forms.Button installButton;
        private System.Windows.Forms.Button ignoreButton;
    }
}
