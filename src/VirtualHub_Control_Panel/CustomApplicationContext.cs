/*
 * Runs the control panel as a tray application with no main window, built around a notify icon and
 * a VhubControl that manages the hub. The icon's context menu is rebuilt on every opening from
 * VhubControl's items, followed by Configure, View Logs and Exit. As a message filter, it also
 * opens the configuration form when a WM_SHOWME message arrives. ShowConfigureForm keeps one form
 * at a time in _configureForm, and the form's Closed handler resets that field. Exiting closes the
 * form and hides the icon before the message loop ends.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace VirtualHub_Control_Panel
{
    class CustomApplicationContext : ApplicationContext, IMessageFilter
    {
        /// <summary>
        /// Returning true consumes WM_SHOWME so no window handles it; every other message returns
        /// false and passes through.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == NativeMethods.WM_SHOWME)
            {
                ShowConfigureForm();

                return true;
            }

            return false;
        }

        private void Configure_Click(object sender, EventArgs e)
        {
            ShowConfigureForm();
        }

        private void Logs_Click(object sender, EventArgs e)
        {
            vhubControl.ShowLogs();
        }

        private void ConfigureFormClosed(object sender, EventArgs e)
        {
            // Clearing the reference makes the next ShowConfigureForm build a new form instead of
            // activating one that is already closed.
            _configureForm = null;
        }

        public CustomApplicationContext(bool openConfig)
        {
            // This must run first: VhubControl is given notifyIcon, which is still null until
            // InitializeContext creates it.
            InitializeContext();

            vhubControl = new VhubControl(notifyIcon);

            if (Properties.Settings.Default.autostartVhub)
            {
                // The hub's state is refreshed before the autostart request is made.
                vhubControl.UpdateState();
                vhubControl.StartVirtualHub();
            }

            if (openConfig)
            {
                ShowConfigureForm();
            }
        }

        private void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            e.Cancel = false;

            // The menu is rebuilt from scratch on every opening, so clearing it first keeps items
            // from earlier openings from piling up.
            notifyIcon.ContextMenuStrip.Items.Clear();

            vhubControl.BuildContextMenu(notifyIcon.ContextMenuStrip);

            notifyIcon.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            notifyIcon.ContextMenuStrip.Items.Add(vhubControl.ToolStripMenuItemWithHandler("&Configure", true, Configure_Click));
            notifyIcon.ContextMenuStrip.Items.Add(vhubControl.ToolStripMenuItemWithHandler("View &Logs", true, Logs_Click));
            notifyIcon.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            notifyIcon.ContextMenuStrip.Items.Add(vhubControl.ToolStripMenuItemWithHandler("&Exit", true, ExitItem_Click));
        }

        private void ShowConfigureForm()
        {
            if (_configureForm == null)
            {
                // The form gets this same VhubControl, so its changes act on the hub that the tray
                // menu controls.
                _configureForm = new Form1
                {
                    VHubManager = vhubControl
                };

                _configureForm.Closed += ConfigureFormClosed;
                _configureForm.Show();
            }
            else
            {
                // A second request brings the open form to the front instead of creating a
                // duplicate.
                _configureForm.Activate();
            }
        }

        private void NotifyIcon_DoubleClick(object sender, EventArgs e)
        {
            VhubControl.OpenWebUI();
        }

        private void NotifyIcon_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // NotifyIcon opens its menu only on a right click, so its non-public
                // ShowContextMenu is called through reflection to open the menu on a left click as
                // well.
                MethodInfo mi = typeof(NotifyIcon).GetMethod("ShowContextMenu", BindingFlags.Instance | BindingFlags.NonPublic);
                mi.Invoke(notifyIcon, null);
            }
        }

        private void InitializeContext()
        {
            // The container owns the notify icon, so Dispose releases the icon along with it.
            components = new System.ComponentModel.Container();

            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components)
            {
                ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(),
                Icon = Properties.Resources.logo_black,
                Text = DefaultTooltip,
                Visible = true
            };

            notifyIcon.ContextMenuStrip.Opening += ContextMenuStrip_Opening;
            notifyIcon.DoubleClick += NotifyIcon_DoubleClick;
            notifyIcon.MouseUp += NotifyIcon_MouseUp;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
        }

        private void ExitItem_Click(object sender, EventArgs e)
        {
            // The prompt appears only while the hub runs; answering No still exits the panel but
            // leaves the hub running.
            if (vhubControl.IsRunning())
            {
                string message = "The VirtualHub is still running. Do you want to stop it?";
                string title = "Stop the VirtualHub";
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;

                if (MessageBox.Show(message, title, buttons) == DialogResult.Yes)
                {
                    vhubControl.StopVirtualHub();
                }
            }

            ExitThread();
        }

        protected override void ExitThreadCore()
        {
            if (_configureForm != null)
            {
                _configureForm.Close();
            }

            // Hiding the icon removes it from the tray right away instead of leaving it behind
            // after the process ends.
            notifyIcon.Visible = false;

            base.ExitThreadCore();
        }

        private readonly VhubControl vhubControl;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private static readonly string DefaultTooltip = "VirtualHub Control Panel";
        /// <summary>
        /// Null while no configuration form is open.
        /// </summary>
        private Form1 _configureForm;
    }
}
