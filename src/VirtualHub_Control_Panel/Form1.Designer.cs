namespace VirtualHub_Control_Panel
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.portLabel = new System.Windows.Forms.Label();
            this.portUpDown = new System.Windows.Forms.NumericUpDown();
            this.logFileLabel = new System.Windows.Forms.Label();
            this.logFileTextBox = new System.Windows.Forms.TextBox();
            this.autostartVhubCheckBox = new System.Windows.Forms.CheckBox();
            this.useServiceCheckBox = new System.Windows.Forms.CheckBox();
            this.autostartCheckBox = new System.Windows.Forms.CheckBox();
            this.checkUpdateCheckBox = new System.Windows.Forms.CheckBox();
            this.checkUpdatesButton = new System.Windows.Forms.Button();
            this.controlVersionLabel = new System.Windows.Forms.Label();
            this.controlVersionValue = new System.Windows.Forms.Label();
            this.hubVersionLabel = new System.Windows.Forms.Label();
            this.hubVersionValue = new System.Windows.Forms.Label();
            this.configFileLabel = new System.Windows.Forms.Label();
            this.configFileValue = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.portUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // portLabel
            // 
            this.portLabel.Location = new System.Drawing.Point(12, 14);
            this.portLabel.Name = "portLabel";
            this.portLabel.Size = new System.Drawing.Size(140, 20);
            this.portLabel.Text = "VirtualHub port:";
            this.portLabel.TabIndex = 0;
            // 
            // portUpDown
            // 
            this.portUpDown.Location = new System.Drawing.Point(160, 12);
            this.portUpDown.Name = "portUpDown";
            this.portUpDown.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.portUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.portUpDown.Size = new System.Drawing.Size(80, 20);
            this.portUpDown.TabIndex = 1;
            // 
            // logFileLabel
            // 
            this.logFileLabel.Location = new System.Drawing.Point(12, 42);
            this.logFileLabel.Name = "logFileLabel";
            this.logFileLabel.Size = new System.Drawing.Size(140, 20);
            this.logFileLabel.Text = "Log file:";
            this.logFileLabel.TabIndex = 2;
            // 
            // logFileTextBox
            // 
            this.logFileTextBox.Location = new System.Drawing.Point(160, 40);
            this.logFileTextBox.Name = "logFileTextBox";
            this.logFileTextBox.Size = new System.Drawing.Size(260, 20);
            this.logFileTextBox.TabIndex = 3;
            // 
            // autostartVhubCheckBox
            // 
            this.autostartVhubCheckBox.Location = new System.Drawing.Point(12, 70);
            this.autostartVhubCheckBox.Name = "autostartVhubCheckBox";
            this.autostartVhubCheckBox.Size = new System.Drawing.Size(408, 20);
            this.autostartVhubCheckBox.Text = "Start VirtualHub with the control panel";
            this.autostartVhubCheckBox.TabIndex = 4;
            // 
            // useServiceCheckBox
            // 
            this.useServiceCheckBox.Location = new System.Drawing.Point(12, 94);
            this.useServiceCheckBox.Name = "useServiceCheckBox";
            this.useServiceCheckBox.Size = new System.Drawing.Size(408, 20);
            this.useServiceCheckBox.Text = "Run VirtualHub as a Windows service";
            this.useServiceCheckBox.TabIndex = 5;
            // 
            // autostartCheckBox
            // 
            this.autostartCheckBox.Location = new System.Drawing.Point(12, 118);
            this.autostartCheckBox.Name = "autostartCheckBox";
            this.autostartCheckBox.Size = new System.Drawing.Size(408, 20);
            this.autostartCheckBox.Text = "Start the control panel when I log in";
            this.autostartCheckBox.TabIndex = 6;
            // 
            // checkUpdateCheckBox
            // 
            this.checkUpdateCheckBox.Location = new System.Drawing.Point(12, 142);
            this.checkUpdateCheckBox.Name = "checkUpdateCheckBox";
            this.checkUpdateCheckBox.Size = new System.Drawing.Size(250, 20);
            this.checkUpdateCheckBox.Text = "Check for new versions";
            this.checkUpdateCheckBox.TabIndex = 7;
            // 
            // checkUpdatesButton
            // 
            this.checkUpdatesButton.Location = new System.Drawing.Point(300, 140);
            this.checkUpdatesButton.Name = "checkUpdatesButton";
            this.checkUpdatesButton.Size = new System.Drawing.Size(120, 25);
            this.checkUpdatesButton.Text = "Check for updates";
            this.checkUpdatesButton.TabIndex = 8;
            this.checkUpdatesButton.Click += new System.EventHandler(this.checkUpdatesButton_Click);
            // 
            // controlVersionLabel
            // 
            this.controlVersionLabel.Location = new System.Drawing.Point(12, 176);
            this.controlVersionLabel.Name = "controlVersionLabel";
            this.controlVersionLabel.Size = new System.Drawing.Size(140, 20);
            this.controlVersionLabel.Text = "Control panel version:";
            this.controlVersionLabel.TabIndex = 9;
            // 
            // controlVersionValue
            // 
            this.controlVersionValue.Location = new System.Drawing.Point(160, 176);
            this.controlVersionValue.Name = "controlVersionValue";
            this.controlVersionValue.Size = new System.Drawing.Size(260, 20);
            this.controlVersionValue.TabIndex = 10;
            // 
            // hubVersionLabel
            // 
            this.hubVersionLabel.Location = new System.Drawing.Point(12, 200);
            this.hubVersionLabel.Name = "hubVersionLabel";
            this.hubVersionLabel.Size = new System.Drawing.Size(140, 20);
            this.hubVersionLabel.Text = "VirtualHub version:";
            this.hubVersionLabel.TabIndex = 11;
            // 
            // hubVersionValue
            // 
            this.hubVersionValue.Location = new System.Drawing.Point(160, 200);
            this.hubVersionValue.Name = "hubVersionValue";
            this.hubVersionValue.Size = new System.Drawing.Size(260, 20);
            this.hubVersionValue.TabIndex = 12;
            // 
            // configFileLabel
            // 
            this.configFileLabel.Location = new System.Drawing.Point(12, 224);
            this.configFileLabel.Name = "configFileLabel";
            this.configFileLabel.Size = new System.Drawing.Size(140, 20);
            this.configFileLabel.Text = "Configuration file:";
            this.configFileLabel.TabIndex = 13;
            // 
            // configFileValue
            // 
            this.configFileValue.Location = new System.Drawing.Point(160, 224);
            this.configFileValue.Name = "configFileValue";
            this.configFileValue.Size = new System.Drawing.Size(260, 20);
            this.configFileValue.TabIndex = 14;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(264, 256);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 25);
            this.okButton.Text = "OK";
            this.okButton.TabIndex = 15;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(345, 256);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 25);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.TabIndex = 16;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // Form1
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(432, 293);
            this.Controls.Add(this.portLabel);
            this.Controls.Add(this.portUpDown);
            this.Controls.Add(this.logFileLabel);
            this.Controls.Add(this.logFileTextBox);
            this.Controls.Add(this.autostartVhubCheckBox);
            this.Controls.Add(this.useServiceCheckBox);
            this.Controls.Add(this.autostartCheckBox);
            this.Controls.Add(this.checkUpdateCheckBox);
            this.Controls.Add(this.checkUpdatesButton);
            this.Controls.Add(this.controlVersionLabel);
            this.Controls.Add(this.controlVersionValue);
            this.Controls.Add(this.hubVersionLabel);
            this.Controls.Add(this.hubVersionValue);
            this.Controls.Add(this.configFileLabel);
            this.Controls.Add(this.configFileValue);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = global::VirtualHub_Control_Panel.Properties.Resources.VirtualHub;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "VirtualHub Control Panel";
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.portUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label portLabel;
        private System.Windows.Forms.NumericUpDown portUpDown;
        private System.Windows.Forms.Label logFileLabel;
        private System.Windows.Forms.TextBox logFileTextBox;
        private System.Windows.Forms.CheckBox autostartVhubCheckBox;
        private System.Windows.Forms.CheckBox useServiceCheckBox;
        private System.Windows.Forms.CheckBox autostartCheckBox;
        private System.Windows.Forms.CheckBox checkUpdateCheckBox;
        private System.Windows.Forms.Button checkUpdatesButton;
        private System.Windows.Forms.Label controlVersionLabel;
        private System.Windows.Forms.Label controlVersionValue;
        private System.Windows.Forms.Label hubVersionLabel;
        private System.Windows.Forms.Label hubVersionValue;
        private System.Windows.Forms.Label configFileLabel;
        private System.Windows.Forms.Label configFileValue;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
