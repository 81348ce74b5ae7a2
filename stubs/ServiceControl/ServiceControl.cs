// Stand-in for the Windows service control manager (System.ServiceProcess), which .NET has only on
// Windows: just the members the code calls. ServiceBase.Run starts each service (OnStart), records
// it as running in the folder of the setting ZALMEZO_SERVICES_DIR (environment; default
// "zalmezo-services" in the temp folder), waits for SIGTERM or SIGINT, then stops it (OnStop) and
// removes the record. ServiceController.GetServices reads the records: a service whose process is
// gone counts as stopped.
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    internal static class ServiceRecords
    {
        public static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("ZALMEZO_SERVICES_DIR") is { Length: > 0 } dir ? dir : Path.Combine(Path.GetTempPath(), "zalmezo-services");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static string PathOf(string serviceName) => Path.Combine(Folder, serviceName + ".service");
    }

    public class ServiceBase : Component
    {
        public string ServiceName { get; set; }

        protected virtual void OnStart(string[] args)
        {
        }

        protected virtual void OnStop()
        {
        }

        public static void Run(ServiceBase service) => Run(new[] { service });

        /// <summary>
        /// Starts the services and keeps them running until the process is asked to end.
        /// </summary>
        public static void Run(ServiceBase[] services)
        {
            using var stop = new ManualResetEventSlim();
            void Request(PosixSignalContext context)
            {
                context.Cancel = true;
                stop.Set();
            }
            using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Request);
            using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, Request);

            foreach (var service in services)
            {
                service.OnStart(Array.Empty<string>());
                File.WriteAllText(ServiceRecords.PathOf(service.ServiceName), Environment.ProcessId.ToString());
            }

            stop.Wait();

            foreach (var service in services)
            {
                service.OnStop();
                File.Delete(ServiceRecords.PathOf(service.ServiceName));
                service.Dispose();
            }
        }
    }

    public class ServiceController
    {
        ServiceController(string serviceName, ServiceControllerStatus status)
        {
            ServiceName = serviceName;
            Status = status;
        }

        public string ServiceName { get; }

        public ServiceControllerStatus Status { get; }

        public static ServiceController[] GetServices()
        {
            return Directory.GetFiles(ServiceRecords.Folder, "*.service").Select(file =>
            {
                var running = int.TryParse(File.ReadAllText(file).Trim(), out var pid) && IsAlive(pid);
                return new ServiceController(Path.GetFileNameWithoutExtension(file), running ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped);
            }).ToArray();
        }

        static bool IsAlive(int pid)
        {
            try
            {
                using var process = Process.GetProcessById(pid);
                return !process.HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
