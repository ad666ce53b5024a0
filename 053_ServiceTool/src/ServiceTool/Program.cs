/*
 * Command-line tool that controls one Windows service by name. The first argument picks STOP,
 * START, RESTART, INSTALL or UNINSTALL, and the second names the service. Start and stop use
 * ServiceController, wait up to five seconds and print any error. Install and delete launch sc.exe
 * without waiting for it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;

namespace ServiceTool
{
    class Program
    {
        /// <summary>
        /// Comparisons are exact and case-sensitive, so "stop" matches no branch and the program
        /// exits silently. Fewer than two arguments throw IndexOutOfRangeException before any
        /// branch runs.
        /// </summary>
        static void Main(string[] args)
        {
            var operation = args[0];
            var name = args[1];

            if (operation == "STOP")
            {
                Stop(name);
                return;
            }

            if (operation == "START")
            {
                Start(name);
                return;
            }

            if (operation == "RESTART")
            {
                Restart(name);
                return;
            }

            if (operation == "INSTALL")
            {
                var file = args[2];
                Install(name, file);
                return;
            }

            if (operation == "UNINSTALL")
            {
                Uninstall(name);
            }
        }

        static void Start(String name)
        {
            try
            {
                using (var controller = new ServiceController(name))
                {
                    controller.Start();
                    // If the service is not Running within five seconds, WaitForStatus throws and
                    // the catch prints it. The start request has already been sent.
                    controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(5));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        static void Stop(String name)
        {
            try
            {
                using (var controller = new ServiceController(name))
                {
                    controller.Stop();
                    controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(5));

                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        static void Restart(String name)
        {
            // Stop catches its own errors, so a failed stop, for example on a service that is
            // already stopped, is printed and Start still runs.
            Stop(name);
            Start(name);
        }

        static void Uninstall(String name)
        {
            Stop(name);
            Process.Start("sc.exe", " delete \"" + name + "\"");
        }

        static void Install(String name, String file)
        {
            // A relative path is made absolute against the current directory, so the registered
            // binPath does not depend on this tool's working directory.
            var path = new FileInfo(file).FullName;
            Process.Start("sc.exe", " create \"" + name + "\" binPath= \"" + path + "\" start= auto");
        }
    }
}
