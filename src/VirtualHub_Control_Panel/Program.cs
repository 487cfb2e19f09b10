/*
 * Starts the control panel as a single instance. Command-line flags are scanned first, then a
 * named mutex decides the path: this process either runs the application context or broadcasts a
 * show request to the instance already running. Crashes inside the message loop are written to a
 * crash log and reported in a message box.
 */
using System;
using System.Windows.Forms;
using System.Threading;


namespace VirtualHub_Control_Panel
{
    static class Program
    {
        /// <summary>
        /// If the mutex already exists, this process does not own it, and the zero-timeout WaitOne
        /// in Main fails at once.
        /// </summary>
        static Mutex mutex = new Mutex(true, "{4F58AA6E-BC59-44EA-99FB-F09ACF76B8C3}");

        [STAThread]
        static void Main(string[] args)
        {
            bool openConfig = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "goUI")
                {
                    // goUI returns before the mutex check, so it works even while another instance
                    // is running.
                    VhubControl.OpenWebUI();
                    return;
                }
                else if (args[i] == "goConfig")
                {
                    openConfig = true;
                }
            }
            if (mutex.WaitOne(TimeSpan.Zero, true))
            {
                try
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    CustomApplicationContext context = new CustomApplicationContext(openConfig);
                    Application.AddMessageFilter(context);
                    Application.Run(context);
                }
                catch (System.Exception e)
                {
                    string trace = "";
                    trace += "Working dir:" + System.IO.Directory.GetCurrentDirectory() + "\n";
                    trace += "Exception:" + e.Message + "(" + e.ToString() + ")\n";
                    trace += e.StackTrace;
                    string logname = VirtualHub_Control_Panel.VhubControl.WriteToCrashLogFile(trace);

                    MessageBox.Show(e.Message + "\r\n\r\n Crash logs: " + logname, "Program Terminated Unexpectedly", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                mutex.ReleaseMutex();
            }
            else
            {
                // Another instance holds the mutex, so this process broadcasts WM_SHOWME to all
                // top-level windows and exits without starting a UI.
                NativeMethods.PostMessage(
                    (IntPtr)NativeMethods.HWND_BROADCAST,
                    NativeMethods.WM_SHOWME,
                    IntPtr.Zero,
                    IntPtr.Zero);
            }
        }
    }
}
