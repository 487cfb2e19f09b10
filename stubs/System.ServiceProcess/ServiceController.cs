/*
 * Stand-in for the Windows service manager (System.ServiceProcess), which Mono does not provide.
 * A service is a record file in one folder (VHUB_SERVICE_DIR, default vhub-services in the temp
 * folder), written by the hub stand-in's -i: the program's path on its first line, its arguments
 * on the second. Start runs that command line and keeps the process id beside the record; the
 * service is Running while that process lives. Built as an unsigned System.ServiceProcess
 * 4.0.0.0, which Mono loads from MONO_PATH in place of its own.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
    }

    public class TimeoutException : SystemException
    {
        public TimeoutException(string message) : base(message) { }
    }

    public class ServiceController : IDisposable
    {
        private static string Folder
        {
            get { return Environment.GetEnvironmentVariable("VHUB_SERVICE_DIR") ?? Path.Combine(Path.GetTempPath(), "vhub-services"); }
        }

        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; }

        private string Record
        {
            get
            {
                string record = Path.Combine(Folder, ServiceName);
                if (!File.Exists(record))
                    throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
                return record;
            }
        }

        private Process RunningProcess()
        {
            try
            {
                Process process = Process.GetProcessById(int.Parse(File.ReadAllText(Record + ".pid")));
                return process.HasExited ? null : process;
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is FormatException)
            {
                return null;
            }
        }

        public ServiceControllerStatus Status
        {
            get { return RunningProcess() == null ? ServiceControllerStatus.Stopped : ServiceControllerStatus.Running; }
        }

        public static ServiceController[] GetServices()
        {
            if (!Directory.Exists(Folder))
                return new ServiceController[0];
            return Directory.GetFiles(Folder).Where(f => Path.GetExtension(f) != ".pid")
                .Select(f => new ServiceController(Path.GetFileName(f))).ToArray();
        }

        public void Start()
        {
            if (Status == ServiceControllerStatus.Running)
                throw new InvalidOperationException("An instance of the service is already running.");
            string[] commandLine = File.ReadAllLines(Record);
            Process process = Process.Start(new ProcessStartInfo(commandLine[0], commandLine[1]) { UseShellExecute = false });
            File.WriteAllText(Record + ".pid", process.Id.ToString());
        }

        public void Stop()
        {
            Process process = RunningProcess();
            if (process == null)
                throw new InvalidOperationException("The service has not been started.");
            process.Kill();
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
        }
    }
}
