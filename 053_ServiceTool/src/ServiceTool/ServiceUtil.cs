/*
 * Manages two Windows services per brand, named brand + "NotifyService" and brand +
 * "IxnotroService". sc.exe commands create, configure, start, stop and delete them,
 * ServiceController sends custom control codes to the notify service and reads status, and Rx
 * observables poll that status. Every sc.exe command goes through RunServiceTool, which starts the
 * process and returns without waiting, so callers learn nothing about the outcome. Most methods
 * catch and log their own exceptions, and the existence checks return false on any error. Two
 * helpers end processes by name: one ends only the players, the other ends the service host as
 * well as the players.
 */
using Loggers;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.ServiceProcess;

using UtilsDisposables;

namespace ServiceTool
{
    public static class ServiceUtil
    {
        /// <summary>
        /// Runs sc.exe with no shell and no window, neither waiting for exit nor reading output. A
        /// failure to launch is printed to the console rather than logged, and errors reported by
        /// sc.exe itself never reach this code.
        /// </summary>
        static void RunServiceTool(string param)
        {
            try
            {
                LoggerEx.Log("Running: sc.exe " + param);
                ProcessStartInfo i = new ProcessStartInfo("sc.exe", param)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                Process process = new Process { StartInfo = i };


                process.Start();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        public static void AskToShowInfo(string brand)
        {
            try
            {
                //READ https://msdn.microsoft.com/library/windows/desktop/ms685942%28v=vs.85%29.aspx
                if (!NotifyExistAndRunning(brand)) return;

                // Because of the running check above, the code is sent only to a service found
                // Running. Any remaining error is logged at debug level only, unlike the other
                // senders.
                using (ServiceController controller = new ServiceController(brand + "NotifyService"))
                {

                    controller.ExecuteCommand(143);

                }
            }
            catch (Exception e)
            {
                LoggerEx.LogDebug(e);
            }
        }

        /// <summary>
        /// Starts the notify service through sc.exe only when it exists and is not Running.
        /// Stopped, paused and pending states all count as not running. Reading Status on a missing
        /// service throws, and the inner catch leaves bStartNotify false, so a missing service is
        /// never started.
        /// </summary>
        public static void StartNotifyIfStopped(string brand)
        {
            try
            {
                using (ServiceController controller = new ServiceController(brand + "NotifyService"))
                {
                    bool bStartNotify = false;
                    try
                    {
                        if (controller.Status != ServiceControllerStatus.Running)
                            bStartNotify = true;
                    }
                    catch (Exception )
                    {
                    }
                    if (bStartNotify)
                        StartNotifyService(brand);
                }
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }
        }

        public static void AskToStart(string brand)
        {
            try
            {
                // Unlike AskToShowInfo, nothing checks that the service is running first, so
                // sending to a stopped or missing service raises an exception, which is logged
                // here.
                using (ServiceController controller = new ServiceController(brand + "NotifyService"))
                {

                    // This sends the same control code as AskToStartIxnotro, to the NotifyService
                    // of the same brand, so the two methods have the same effect.
                    controller.ExecuteCommand(131);

                }
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }
        }

        public static void AskToStartIxnotro(string brand)
        {
            try
            {
                using (ServiceController controller = new ServiceController(brand + "NotifyService"))
                {

                    controller.ExecuteCommand(131);

                }
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }
        }
        /// <summary>
        /// Scans all installed services instead of opening one by name, so a missing service gives
        /// null rather than an exception. The == match is exact and case-sensitive.
        /// </summary>
        public static bool NotifyExistAndRunning(string brand)
        {
            try
            {
                string notifyServiceName = brand + "NotifyService";
                var services = ServiceController.GetServices();
                ServiceController sc = services.FirstOrDefault(i => i.ServiceName == notifyServiceName);

                // For a missing service the null-conditional gives null, and null is not equal to
                // Running, so the result is false. Only Running counts; StartPending or Paused
                // give false.
                return sc?.Status == ServiceControllerStatus.Running;
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }
            return false;
        }

        /// <summary>
        /// The same check as NotifyExistAndRunning, for the Ixnotro service name.
        /// </summary>
        public static bool ServiceExistAndRunning(string brand)
        {
            try
            {
                string ixnotroServiceName = brand + "IxnotroService";
                var services = ServiceController.GetServices();
                ServiceController sc = services.FirstOrDefault(i => i.ServiceName == ixnotroServiceName);

                return sc?.Status == ServiceControllerStatus.Running;
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }
            return false;
        }

        public static void AskToStop(string brand)
        {
            try
            {
                using (ServiceController controller = new ServiceController(brand + "NotifyService"))
                {

                    controller.ExecuteCommand(130);

                }
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }
        }

        public static void TerminatePlayers()
        {
            try
            {
                // GetProcessesByName takes the name without ".exe". Each kill is tried on its own,
                // so a process that cannot be ended is logged and the loop moves on.
                foreach (var process in Process.GetProcessesByName("Player.Pipe"))
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (Exception e)
                    {
                        LoggerEx.Log(e);
                    }
                }

            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }
        }

        public static void AskToRestart(string brand)
        {
            try
            {
                using (ServiceController controller = new ServiceController(brand + "NotifyService"))
                {

                    controller.ExecuteCommand(132);

                }
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }
        }

        /// <summary>
        /// Monitor service status and emit value when it is changed. Remember subscribe/unsubscribe to work properly
        /// </summary>
        /// <param name="brand"></param>
        /// <returns></returns>
        public static IObservable<ServiceControllerStatus?> ObserveIxnotroService(string brand)
        {
            string name = brand + "IxnotroService";
            LoggerEx.LogDebug($"Observe Service State. Service name: {name}");
            // Observable.Create runs this function once per subscription, so each subscriber gets
            // its own timer and its own controller.
            return Observable.Create<ServiceControllerStatus?>(observer =>
            {
                ServiceController? controller = null;

                // A zero due time makes the timer tick at once on subscribe and then every second,
                // so the first status arrives with no delay.
                var sub = Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(1)).Subscribe(_ =>
                {
                    try
                    {
                        // The controller is created lazily and kept across ticks. Refresh is
                        // needed because ServiceController caches Status after the first read and
                        // would otherwise keep reporting that value.
                        controller ??= new ServiceController(name);
                        controller.Refresh();
                        observer.OnNext(controller.Status);
                    }
                    catch (InvalidOperationException )
                    {
                        // no more such service
                        controller?.Dispose();
                        // Dropping the controller makes the next tick build a new one, so a
                        // service reinstalled under the same name is picked up again.
                        controller = null;
                        observer.OnNext(null);
                    }
                    catch (Exception e)
                    {
                        //service access error
                        LoggerEx.LogDebug(e);
                        controller?.Dispose();
                        controller = null;
                        observer.OnNext(null);
                    }
                }, observer.OnError);

                // Disposing the subscription stops the timer, then releases whatever controller is
                // currently held.
                return () =>
                {
                    sub.Dispose();
                    controller?.Dispose();
                };
            }).DistinctUntilChanged();
        }

        /// <summary>
        /// Opens a fresh controller for each call and maps any failure, including a missing
        /// service, to null.
        /// </summary>
        private static ServiceControllerStatus? GetServiceStatus(string name)
        {
            try
            {
                using (var c = new ServiceController(name))
                {
                    return c.Status;
                }
            }
            catch
            {
                return null;
            }
        }

        public static IObservable<ServiceControllerStatus?> ObserveNotifyService(string brand)
        {
            string name = brand + "NotifyService";
            // Unlike the Ixnotro observer, this has no initial immediate value and no change
            // filter, so it emits every second, starting one second after subscribing.
            return Observable.Interval(TimeSpan.FromSeconds(1))
                .Select<long, ServiceControllerStatus?>(_ =>
                {
                    try
                    {
                        // A new controller on each tick reads the current status without needing
                        // Refresh. Any exception, including a missing service, becomes null.
                        using (var controller = new ServiceController(name))
                        {
                            return controller.Status;
                        }
                    }
                    catch
                    {
                        return null;
                    }
                },
                e =>
                {
                    LoggerEx.Log(e);
                });

        }

        public static void StartIxnotroService(string brand)
        {
            string serviceName = brand+"IxnotroService";
            // Quoting keeps a brand that contains spaces as a single service-name argument. The
            // command is logged here and again by RunServiceTool with its "Running: sc.exe"
            // prefix.
            var param = $"start \"{serviceName}\"";
            LoggerEx.Log(param);
            RunServiceTool(param);
        }
        public static void StopIxnotroService(string brand)
        {
            string serviceName = brand + "IxnotroService";
            var param = $"stop \"{serviceName}\"";
            LoggerEx.Log(param);
            RunServiceTool(param);
        }
        public static void InstallIxnotroService(string brand)
        {
            // The executable path comes from the current working directory, not from this
            // assembly's location. The caller must therefore run with the working directory set to
            // the folder that holds Ixnotro.Service.exe.
            var arch = Directory.GetCurrentDirectory();
            var path = Path.Combine(arch,"Ixnotro.Service.exe");
            string serviceName = brand + "IxnotroService";
            // sc.exe expects a space after "binPath=" and "start="; start= auto registers the
            // service to start automatically at boot.
            var param = $"create \"{serviceName}\" binPath= \"{path}\" start= auto";
            LoggerEx.Log(param);
            // RunServiceTool does not wait, so this create and the failure command below are
            // launched one after the other as separate sc.exe processes.
            RunServiceTool(param);
            string svcName = brand + "NotifyService";
            // This sets the failure actions of NotifyService, not IxnotroService. The failure
            // count resets after 30 seconds without a failure, and each of the first three
            // failures restarts the service after 5000 ms.
            var param1 = $"failure \"{svcName}\" reset= 30 actions= restart/5000/restart/5000/restart/5000";
            LoggerEx.Log(param1);
            RunServiceTool(param1);
        }
        //error control (BYPASS service stop error) example --->  errors <svc_name> ignore
        public static void SetupIxnotroService(string brand)
        {
            var arch = Directory.GetCurrentDirectory();
            var path = Path.Combine(arch, "Ixnotro.Service.exe");
            string serviceName = brand + "IxnotroService";
            // https://ss64.com/nt/sc.html
            var param1 = $"failure \"{serviceName}\" reset= 30 actions= restart/5000";
            LoggerEx.Log(param1);
            RunServiceTool(param1);
            
        }
        public static void UninstallIxnotroService(string brand)
        {
            string serviceName = brand + "IxnotroService";
            var param = $"delete \"{serviceName}\"";
            LoggerEx.Log(param);
            RunServiceTool(param);
        }

        public static void StartNotifyService(string brand)
        {
            var serviceName = brand + "NotifyService";
            var param = $"start \"{serviceName}\"";
            LoggerEx.Log(param);
            RunServiceTool(param);
        }
        public static void StopNotifyService(string brand)
        {
            var serviceName = brand + "NotifyService";
            var param = $"stop \"{serviceName}\"";
            LoggerEx.Log(param);
            RunServiceTool(param);
        }
        public static void InstallNotifyService(string brand)
        {
            var arch = Directory.GetCurrentDirectory();
            var path = Path.Combine(arch, "Notify.Service.exe");
            var serviceName = brand + "NotifyService";
            // The same create command as InstallIxnotroService, but for Notify.Service.exe.
            // Failure actions for this service are set by InstallIxnotroService and
            // SetupNotifyService, not here.
            var param = $"create \"{serviceName}\" binPath= \"{path}\" start= auto";
            LoggerEx.Log(param);
            RunServiceTool(param);
           
        }
        public static void SetupNotifyService(string brand)
        {
            var arch = Directory.GetCurrentDirectory();
            var path = Path.Combine(arch, "Notify.Service.exe");
            string svcName = brand + "NotifyService";
            var param1 = $"failure \"{svcName}\" reset= 30 actions= restart/5000";
            LoggerEx.Log(param1);
            RunServiceTool(param1);
        }
        public static void UninstallNotifyService(string brand)
        {
            var serviceName = brand + "NotifyService";
            // Unlike Uninstall in Program, this does not stop the service first.
            var param = $"delete \"{serviceName}\"";
            LoggerEx.Log(param);
            RunServiceTool(param);
        }
        public static void LOG(String msg)
        {
        }

        /// <summary>
        /// Ends every ixnotro.service process except the current one, then every Player.Pipe
        /// process. Each kill is attempted separately, so one failure does not stop the rest.
        /// </summary>
        public static void KillServiceProcessWithPlayers()
        {
            try
            {
                LOG("get all ixnotro.service.exe");
                int currid = Process.GetCurrentProcess().Id;
                // The current process is excluded so that a tool running as ixnotro.service does
                // not end itself.
                var arr = Process.GetProcessesByName("ixnotro.service").Where(p => p.Id != currid).ToArray();
                LOG($"{arr.Length} founded");
                foreach (var process in arr)
                {
                    try
                    {
                        LOG("kill " + process.ProcessName);
                        process.Kill();
                    }
                    catch (Exception e)
                    {
                        LOG(e.Message);
                    }

                }

                foreach (var process in Process.GetProcessesByName("Player.Pipe"))
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (Exception e)
                    {
                        LOG(e.Message);
                    }
                }

            }
            catch (Exception e)
            {
                LOG(e.Message);
            }
        }

    }
}
