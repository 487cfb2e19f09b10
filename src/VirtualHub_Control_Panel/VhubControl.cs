/*
 * Runs the hub executable either through the Windows service named by SERVICE_NAME or as a child
 * process with redirected output, and reports results through message boxes and the tray icon.
 * UpdateState refreshes the service and process fields and the isRunning flag. StartVirtualHub,
 * StopVirtualHub and the context menu all act on what the last refresh saw. For a child process,
 * event handlers collect its output into stderr and lastlogs, and the exit handler uses them to
 * retry without -y or to report the failure. The class also serves the release manager through
 * YAppInterface, supplying versions and update settings and raising the new-release balloon.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Diagnostics;
using System.IO;
using System.Threading;
namespace VirtualHub_Control_Panel
{
    public class VhubControl: UpdateAppLibrary.YAppInterface
	{
        private static readonly string SERVICE_NAME = "yVirtualHub";
        private readonly NotifyIcon notifyIcon;

        /// <summary>
        /// Child process started by StartVirtualHub, or one found by name in UpdateState; null when
        /// none. StopVirtualHub kills whichever one is stored here.
        /// </summary>
        private Process vhubProcess;
        /// <summary>
        /// Standard error lines gathered by ErrorHandler, reset on each launch; the exit handler
        /// shows them when they are not blank.
        /// </summary>
        private string stderr;
        /// <summary>
        /// Standard output lines gathered by OutputHandler, capped near 4096 characters; the exit
        /// handler searches them for the unknown -y message.
        /// </summary>
        private string lastlogs;
        /// <summary>
        /// Set by UpdateState to the installed service, or null; when it is not null, start and
        /// stop go through the service instead of a process.
        /// </summary>
        private ServiceController service;
        /// <summary>
        /// Cached state, changed only by UpdateState; IsRunning refreshes it before reading.
        /// </summary>
        private bool isRunning;
        private readonly UpdateAppLibrary.YAppReleaseManager appReleaseManager;
        private readonly string VhubControlVersion = "1.11.17294";
        private readonly string VirtualHubVersion = "1.11.17294";
        private readonly int VirtualHubBuild = 1234;
        /// <summary>
        /// Starts true and is cleared for the rest of the session once the hub rejects -y, so later
        /// launches omit it.
        /// </summary>
        private bool supportYoption = true;

        public VhubControl(NotifyIcon notifyIcon)
        {
            this.notifyIcon = notifyIcon;
            this.isRunning = false;
            this.appReleaseManager = new UpdateAppLibrary.YAppReleaseManager(this);
            // The first release check runs synchronously while the control is built, and any
            // non-null result shows the balloon at once.
            if (appReleaseManager.CheckLatestRelease() != null)
            {
                this.SignalNewRelease();
            }
            // Hands SignalNewRelease to the release manager with a 24 hour period and a token that
            // is never cancelled.
            appReleaseManager.StartPeriodicTask(this.SignalNewRelease, TimeSpan.FromHours(24), CancellationToken.None);
        }

        public UpdateAppLibrary.YAppReleaseManager AppReleaseManager
        {
            get { return this.appReleaseManager;}
        }

        /// <summary>
        /// Looks in bin under the current working directory, not the program's own folder; if
        /// nothing is there, it returns the bare file name and leaves the lookup to the system
        /// search.
        /// </summary>
        private string GetVirtualHubPath()
        {
           string basename = "VirtualHub.exe";
           // check if in a local subdir
           string testpath = Path.Combine(Directory.GetCurrentDirectory(),"bin",basename);
           if (!File.Exists(testpath)) {
              testpath = basename; // use executable from PATH if exists
           }
           return testpath;
        }

        public Process GetVhubProcess()
        {
            // Matches by process name only; zero matches and several matches both yield null, so
            // two running hubs read as not running.
            Process[] processes = Process.GetProcessesByName("VirtualHub");
            if (processes.Length == 1)
                return processes[0];
            return null;
        }

        /// <summary>
        /// Returns the full path of .virtualhub.dat in the roaming application data folder, or an
        /// empty string when that file does not exist.
        /// </summary>
        public string GuessConfigFile()
        {
            string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            appDataFolder += "\\.virtualhub.dat";
            if (File.Exists(appDataFolder)) 
               { return appDataFolder; } 
            else 
               { return ""; } 
        }

        public ServiceController GetService()
        {
            // Scans every installed service for an exact name match, so a missing service gives
            // null rather than a controller for an unknown name.
            ServiceController[] scServices = ServiceController.GetServices();
            foreach (ServiceController scTemp in scServices)
            {
                if (scTemp.ServiceName == SERVICE_NAME)
                {
                    return scTemp;
                }
            }
            return null;
        }
        
        /// <summary>
        /// An installed service takes priority: its status sets isRunning and the process lookup is
        /// skipped, so vhubProcess keeps its old value. Any status other than Stopped or
        /// StopPending, such as StartPending or Paused, counts as running.
        /// </summary>
        public void UpdateState()
        {
            this.service = GetService();
            if (this.service != null)
            {
                ServiceControllerStatus status = this.service.Status;
                if (status.Equals(ServiceControllerStatus.Stopped) ||
                    status.Equals(ServiceControllerStatus.StopPending))
                {
                    this.isRunning = false;
                }
                else
                {
                    this.isRunning = true;
                }
                return;
            }
            
            this.vhubProcess = GetVhubProcess();
            if (this.vhubProcess == null)
            {
                this.isRunning = false;
            }
            else
            {
                this.isRunning = true;
            }
        }

        public bool IsService()
        {
            this.UpdateState();
            return this.service != null;
        }

        /// <summary>
        /// Fallback for when the direct call on the cached controller throws. It opens a fresh
        /// controller by name and acts only from exactly Stopped or exactly Running. It waits up to
        /// 30 seconds and turns any failure, timeout included, into an error box.
        /// </summary>
        private void StartStopService(string name, bool start)
        {
            try
            {
                using (ServiceController controller = new ServiceController(name)) {
                    if (start) {
                        if (controller.Status == ServiceControllerStatus.Stopped) {
                            controller.Start();
                            controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30.0));
                        }
                    } else {
                        if (controller.Status == ServiceControllerStatus.Running) {
                            controller.Stop();
                            controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30.0));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message,
                    "Unable to " + (start ? "start" : "stop") + " " + name + " service",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Each option comes with its own leading space. Example: -y allowed, port 8080 and no log
        /// file give " -y -p 8080". A log path has its double quotes removed, so the whole path
        /// stays one quoted argument.
        /// </summary>
        private string GetVhubArgs(bool supportYoption)
        {
            string args = "";
            if (supportYoption) {
               args = " -y"; // do not invoke the GUI if external VirtualHub is running
            }
            if (Properties.Settings.Default.port != 4444) // default port is 4444, specify -p option only,
            {                                             // if port is changed
                args += String.Format(" -p {0}", Properties.Settings.Default.port);
            }
            if (Properties.Settings.Default.logfile != "") // Logging is disable by default, setup logging,
            {                                              // if logfile is defined
                args = args + " -g \"" + Properties.Settings.Default.logfile.Replace("\"", "") + "\"";
            }
            return args;
        }

        /// <summary>
        /// Runs the hub with -i or -u under the runas verb, which asks for elevation. Verb works
        /// only because UseShellExecute keeps its default of true here. Service installs never pass
        /// -y, but they do pass the port and log options.
        /// </summary>
        public void InstallService(bool install)
        {
            try
            {
                // calls VirtualHub -i or VirtualHub -u using UAC
                Process process = new Process();
                process.StartInfo.FileName = this.GetVirtualHubPath();
                string args = this.GetVhubArgs(false);
                if (install)
                {
                    args += " -i";
                }
                else
                {
                    args += " -u";
                }
                process.StartInfo.Arguments = args;
                process.StartInfo.Verb = "runas";
                process.Start();
                process.WaitForExit();
                // Pause after the elevated process exits, before UpdateState queries the installed
                // services again.
                Thread.Sleep(2000);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message,
                    "Unable to install VirtualHub service", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            this.UpdateState();

            // After an uninstall, service is cleared even if the lookup still found it, so later
            // start and stop calls take the process route.
            if (!install)
            {
                service = null;
            }
        }

        /// <summary>
        /// Shows the started and stopped notices as a balloon on the tray icon.
        /// </summary>
        public void NotifyMessage(string title, string message)
        {
            this.notifyIcon.BalloonTipTitle = title;
            this.notifyIcon.BalloonTipText = message;
            this.notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
            this.notifyIcon.ShowBalloonTip(5000);
        }

        /// <summary>
        /// Acts on the state from the last UpdateState without refreshing it. With a service, a
        /// starting or running service is left alone. Otherwise it first tries a 2 second wait, and
        /// any exception hands over to StartStopService. Without a service, a process is launched
        /// only when none is stored, so a hub that UpdateState found is not started twice.
        /// </summary>
        public void StartVirtualHub()
        {
            if (this.service != null)
            {
                if (service.Status == ServiceControllerStatus.StartPending ||
                    service.Status == ServiceControllerStatus.Running)
                {
                    return;
                }

                try
                {
                    TimeSpan timeout = TimeSpan.FromMilliseconds(2000);
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }
                catch(Exception)
                {
                   StartStopService(SERVICE_NAME, true); // throws a standard Windows notification error    
                }
                this.NotifyMessage("VirtualHub Control", "VirtualHub Started");
            }
            else
            {
                if (this.vhubProcess == null)
                {
                    this.stderr = "";
                    this.lastlogs = "";
                    this.vhubProcess = new Process();
                    this.vhubProcess.StartInfo.FileName = this.GetVirtualHubPath();
                    string args = this.GetVhubArgs(this.supportYoption);
                    this.vhubProcess.StartInfo.Arguments = args;
                    this.vhubProcess.StartInfo.CreateNoWindow = true;
                    // Redirection requires the shell to be off. EnableRaisingEvents is what makes
                    // Exited fire.
                    this.vhubProcess.StartInfo.UseShellExecute = false;
                    this.vhubProcess.StartInfo.RedirectStandardOutput = true;
                    this.vhubProcess.StartInfo.RedirectStandardError = true;
                    this.vhubProcess.EnableRaisingEvents = true;
                    this.vhubProcess.OutputDataReceived += new DataReceivedEventHandler(OutputHandler);
                    this.vhubProcess.ErrorDataReceived += new DataReceivedEventHandler(ErrorHandler);
                    this.vhubProcess.Exited += new EventHandler(VHubExited_handler);
                    try
                    {
                        this.vhubProcess.Start();
                        // Asynchronous reads can begin only after Start; from then on
                        // OutputHandler and ErrorHandler receive lines.
                        this.vhubProcess.BeginOutputReadLine();
                        this.vhubProcess.BeginErrorReadLine();
                        this.NotifyMessage("VirtualHub Control", "VirtualHub Started");
                    }
                    catch (Exception e)
                    {
                        String error_txt = ("Unable to start VirtualHub as process\n\n");
                        error_txt += ("Exe:" + this.vhubProcess.StartInfo.FileName + ")\n");
                        error_txt += ("args:" + args + ")\n\n");
                        error_txt += ("Working dir:" + Directory.GetCurrentDirectory() + "\n");
                        error_txt += ("Exception:" + e.Message + "(" + e.ToString() + ")\n");
                        error_txt += (e.StackTrace);
                        // The details go into the crash log, and the box shows that log's path.
                        String filename = WriteToCrashLogFile(error_txt);
                        MessageBox.Show(e.Message + "\r\n\r\n Crash logs: " + filename,
                                        "Unable to start or stop VirtualHub", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                }
            }
        }
        /// <summary>
        /// Appends to vhubControlCrash.txt in the user's temp folder, so entries pile up across
        /// runs, each one under a local timestamp header.
        /// </summary>
        public static string WriteToCrashLogFile(String crash_log)
        {
            const string fmt = "[yyyy-MM-dd/HH:mm:ss]";
            string now = DateTime.Now.ToString(fmt);
            string log_path = Path.Combine(Path.GetTempPath(),"vhubControlCrash.txt");
            using (StreamWriter crash_file = new StreamWriter(log_path, true)) {
               crash_file.WriteLine("---" + now + "---\n");
               crash_file.WriteLine(crash_log);
            }
            return log_path;
        }
        /// <summary>
        /// Raised on a thread-pool thread when the child exits. Exit code 1 plus the unknown -y
        /// text in the output clears the flag, drops the stored process and relaunches without -y.
        /// Kill ends the process with exit code -1, so a stop from StopVirtualHub skips the message
        /// box. Any other exit shows standard error, or the captured output when standard error is
        /// blank.
        /// </summary>
        private void VHubExited_handler(Object sender, EventArgs e)
        {
            Process p = sender as Process;
            if ((p.ExitCode == 1) && (this.supportYoption) && (this.lastlogs.Contains("VirtualHub: unknown option -y"))) {
               this.supportYoption = false;
               this.vhubProcess = null;
               this.StartVirtualHub();
               return;
            }
            if (p.ExitCode >= 0) {
               String errms = this.stderr.Trim();
               if (errms.Length == 0) errms = this.lastlogs;
               MessageBox.Show(errms, "VirtualHub Terminated Unexpectedly", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Report standard output to user
            }
            this.NotifyMessage("VirtualHub Control", "VirtualHub Stopped");
        }
        /// <summary>
        /// Mirrors StartVirtualHub, but the first service wait is 5 seconds. On the process path it
        /// kills the stored process and ignores InvalidOperationException, which Kill raises when
        /// the process has already exited. vhubProcess is then cleared, so that a StartVirtualHub
        /// that follows, as in Restart, launches a new one.
        /// </summary>
        public void StopVirtualHub()
        {
            if (this.service != null)
            {
                if (service.Status == ServiceControllerStatus.StopPending ||
                    service.Status == ServiceControllerStatus.Stopped)
                {
                    return;
                }

                try
                {
                    TimeSpan timeout = TimeSpan.FromMilliseconds(5000);
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                }
                catch (Exception)
                {
                    StartStopService(SERVICE_NAME, false); // throws a standard Windows notification error    
                }
            }
            else
            {
                if (this.vhubProcess != null)
                {
                    try
                    {
                       this.vhubProcess.Kill();
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    this.vhubProcess = null;
                }
            }

        }

        /// <summary>
        /// Acts only when the refreshed state says running, so a stopped hub stays stopped.
        /// </summary>
        public void Restart()
        {
            this.UpdateState();
            if (this.isRunning)
            {
                this.StopVirtualHub();
                this.StartVirtualHub();
            }

        }

        private void OutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            // Stops adding once the buffer reaches 4096 characters, so it keeps the earliest
            // lines, and the last line added can push it past the cap. The null Data sent at end
            // of stream still adds a newline.
            if (this.lastlogs.Length < 4096) this.lastlogs = this.lastlogs + outLine.Data + "\n";
        }

        private void ErrorHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            // Unlike standard output, standard error is kept without any limit.
            stderr += outLine.Data + "\n";
        }
        public static void OpenWebUI()
        {
            // Reads the port through the settings indexer; the shell then hands the URL to the
            // default browser.
            int port = (int)Properties.Settings.Default["port"];
            Process.Start(string.Format("http://localhost:{0}", port));
        }

        /// <summary>
        /// Rebuilds the menu from scratch with a fresh UpdateState. It offers Stop while the hub
        /// runs and Start otherwise, and Open Web UI is enabled and bold only while it runs.
        /// </summary>
        public void BuildContextMenu(ContextMenuStrip contextMenuStrip)
        {
            contextMenuStrip.Items.Clear();
            // in case Vhub was updated too, reflect new options
            this.UpdateState();


            ToolStripMenuItem itemOpenWebUI = ToolStripMenuItemWithHandler(
                "&Open Web UI", isRunning, this.OpenWebUI_Click);
            if (isRunning)
            {
                itemOpenWebUI.Font = new Font(itemOpenWebUI.Font, itemOpenWebUI.Font.Style | FontStyle.Bold);
            }
            contextMenuStrip.Items.Add(itemOpenWebUI);
            contextMenuStrip.Items.Add(new ToolStripSeparator());
            if (isRunning)
            {
                contextMenuStrip.Items.Add(ToolStripMenuItemWithHandler(
                    "&Stop VirtualHub", true, this.StopVhub_Click));
            }
            else
            {
                contextMenuStrip.Items.Add(ToolStripMenuItemWithHandler(
                    "&Start VirtualHub", true, this.StartVhub_Click));
            }
        }

        private void OpenWebUI_Click(object sender, EventArgs e)
        {
            VhubControl.OpenWebUI();
        }
        private void StartVhub_Click(object sender, EventArgs e)
        {
            this.StartVirtualHub();
        }
        private void StopVhub_Click(object sender, EventArgs e)
        {
            this.StopVirtualHub();
        }

        public ToolStripMenuItem ToolStripMenuItemWithHandler(
            string displayText, bool enabled, EventHandler eventHandler)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(displayText);
            // A null handler leaves the item with no click action.
            if (eventHandler != null)
            {
                item.Click += eventHandler;
            }
            item.Enabled = enabled;
            return item;
        }
        
        public void ShowLogs()
        {
            string localLogFile = Properties.Settings.Default.logfile;
            // With no log file set, the browser opens logs.txt on the configured port; an existing
            // file opens in its associated program, and a missing one produces an error box naming
            // the path.
            if (localLogFile == "") {
               int port = Properties.Settings.Default.port;
               Process.Start(string.Format("http://localhost:{0}/logs.txt", port));
            }
            else if (File.Exists(localLogFile)) {
               Process.Start(localLogFile);
            }
            else
            {
               MessageBox.Show("No log file : " + localLogFile, "VirtualHub Control");               
            }
        }
        public string GetVhubControlVersion()
        {
            return VhubControlVersion;
        }

        /// <summary>
        /// Synchronous GET that accepts gzip or deflate and returns the whole body as text; network
        /// and HTTP errors reach the caller as exceptions.
        /// </summary>
        private string HTTPRequest(string url)
        {
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            request.AutomaticDecompression = System.Net.DecompressionMethods.GZip |
                System.Net.DecompressionMethods.Deflate;
            using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse())
            using (System.IO.Stream stream = response.GetResponseStream())
            using (System.IO.StreamReader reader = new System.IO.StreamReader(stream)) {
                return reader.ReadToEnd();
            }
        }

        public String VhubRequest(String relativePath)
        {
            // relativePath must start with a slash, because it is appended right after the port.
            string url = String.Format("http://localhost:{0}{1}",
                Properties.Settings.Default.port, relativePath);
            return HTTPRequest(url);
        }

        /// <summary>
        /// Relies on the cached isRunning without a refresh. Replies above 65535 become major 10 +
        /// n/60000 and minor n%60000: 130000 gives 1.12.10000. Smaller replies are appended to
        /// "1.10.", so 5000 gives 1.10.5000. A non-numeric reply makes Int32.Parse throw.
        /// </summary>
        public string GuessVhubVersion()
        {
            if (this.isRunning) {
              string vernum = VhubRequest("/api/module/firmwareRelease.html");
              int vernum_i = Int32.Parse(vernum);
              if (vernum_i > 65535)
              {
                 int ver_major = 10;
                 int ver_minor = 0;
                 ver_major += (vernum_i / 60000);
                 ver_minor = (vernum_i % 60000);
                 return String.Format("1.{0}.{1}", ver_major , ver_minor);
              } else {
                 return "1.10." + vernum;
              }
            } else {
              return VirtualHubVersion;
            }
        }

        public bool IsRunning()
        {
            this.UpdateState();
            return isRunning;
        }

        #region YAppInterface
        /// <summary>
        /// Shows a five second balloon; clicking it opens the release manager's download form.
        /// </summary>
        public void SignalNewRelease()
        {
            this.notifyIcon.BalloonTipText = " A new version of the VirtualHub is available.\n Click here to download it.";
            this.notifyIcon.BalloonTipIcon = ToolTipIcon.Info;
            this.notifyIcon.BalloonTipTitle = "New VirtualHub";
            this.notifyIcon.BalloonTipClicked -= UpdateBallonClicked;
            this.notifyIcon.BalloonTipClicked += UpdateBallonClicked;

            this.notifyIcon.ShowBalloonTip(5000);
        }

        private void UpdateBallonClicked(object sender, EventArgs e)
        {
            this.appReleaseManager.OpenNewReleaseForm();
        }

        /// <summary>
        /// The release manager is told the bundled hub's version and build, not VhubControlVersion.
        /// </summary>
        public string GetVersion()
        {
            return VirtualHubVersion;
        }


        public int GetBuildNumber()
        {
            return VirtualHubBuild;
        }

        /// <summary>
        /// Stops the hub through the service or the process, whichever the cached state points to.
        /// </summary>
        public void StopRunningProcess()
        {
            this.StopVirtualHub();
        }

        public string GetPlatform()
        {
            return "MSI";
        }

        public string GetAppName()
        {
            return "VirtualHub";
        }

        public bool GetCheckUpdateSettings()
        {
            return Properties.Settings.Default.checkUpdate;
        }

        public void SetCheckUpdateSettings(bool newval)
        {
            // Each setter saves all user settings right away.
            VirtualHub_Control_Panel.Properties.Settings.Default.checkUpdate = newval;
            VirtualHub_Control_Panel.Properties.Settings.Default.Save();
        }


        public int GetBuildNumberToIgnoreSettings()
        {
            // Build number stored under IgnoreRevBellow; its default is 0.
            return Properties.Settings.Default.IgnoreRevBellow;
        }

        public void SetBuildNumberToIgnoreSettings(int buildnumber)
        {
            VirtualHub_Control_Panel.Properties.Settings.Default.IgnoreRevBellow = buildnumber;
            VirtualHub_Control_Panel.Properties.Settings.Default.Save();
        }
        #endregion //YAppInterface
    }
}
