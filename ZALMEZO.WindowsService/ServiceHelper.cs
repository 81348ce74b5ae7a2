/*
 * Starts the given services, either under the Service Control Manager or, in an interactive
 * session, in-process by calling the protected OnStart and OnStop through reflection with a key
 * press in between.
 */
using ZALMEZO.Exchange.Generic;
using System;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;

namespace ZALMEZO.WindowsService
{
    public class ServiceHelper : Singleton<ServiceHelper>
    {
        public void RunService(ServiceBase[] arr, bool showConsole = false)
        {
            if (Environment.UserInteractive)
            {
                if (showConsole)
                {
                    Console.WriteLine("UserInteractive is on");
                    Console.WriteLine();
                }

                // OnStart is protected, so it is reached by reflection; invoking the base virtual
                // method dispatches to each service's override.
                var onstart = typeof(ServiceBase).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic);

                foreach (var service in arr)
                {
                    if (showConsole)
                    {
                        Console.WriteLine("Starting {0}...", service.ServiceName);
                    }

                    // Each service is started with an empty argument array, in array order.
                    onstart.Invoke(service, new object[] { new string[] { } });

                    if (showConsole)
                    {
                        Console.WriteLine("Started");
                    }
                }

                if (showConsole)
                {
                    Console.WriteLine();
                    Console.WriteLine("Press any key to exit");
                }

                // Waits for a key even when showConsole is false, so a console must be attached.
                Console.ReadKey();
                if (showConsole)
                {
                    Console.WriteLine();
                }

                MethodInfo onstop = typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic);

                foreach (var service in arr)
                {
                    if (showConsole)
                    {
                        Console.Write("Stopping {0}...", service.ServiceName);
                    }

                    // Services are stopped in the same order they were started.
                    onstop.Invoke(service, null);

                    if (showConsole)
                    {
                        Console.WriteLine("Stopped");
                    }
                }
                if (showConsole)
                {
                    Console.WriteLine("All services stopped");
                }
                // Keep the console alive for a second to allow the user to see the message.
                Thread.Sleep(1000);
            }
            else
            {
                // Outside an interactive session the array is handed to the Service Control
                // Manager.
                ServiceBase.Run(arr);
            }
        }
    }
}
