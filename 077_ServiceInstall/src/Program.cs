/*
 * Reinstalls two brand-specific services in a fixed order: stop, uninstall, kill leftover
 * processes, install, configure, then start. The brand name is read from the service resources and
 * passed to every service call. Each stage is logged to a text file. The first exception skips all
 * later stages, and its details are logged instead.
 */
using System;
using System.IO;
using System.Threading;
using BrandContract;
using Ixnotro.Common.Configs;
using UtilsCommon;
using ServiceTool;

namespace ServiceInstall
{
    class Program
    {
        static void Main(string[] args)
        {
            string brand = (string)CommonEx.Get<string, object>(ServiceResourceLoader.InitServiceResources().ResourceDictionary, "BrandName", "");

            // This runs outside the try, so a failure creating the log folder is neither logged
            // nor caught.
            Directory.CreateDirectory(EnvironmentConfig.ServiceBaseLogsDir);
            var logPath =Path.Combine(EnvironmentConfig.ServiceBaseLogsDir, "InstallServiceLog.txt");

            try
            {
                File.AppendAllLines(logPath, new[] {
                    Environment.NewLine,
                    $"Installation: {DateTime.Now}",
                    $"Brand: {brand}",
                });


                File.AppendAllLines(logPath, new[] { "stop services" });
                ServiceUtil.StopIxnotroService(brand);
                ServiceUtil.StopNotifyService(brand);

                // A fixed one-second pause separates the stages, so each stage begins only after
                // the previous calls return and this delay passes.
                Thread.Sleep(1000);

                File.AppendAllLines(logPath, new[] { "uninstall services" });
                ServiceUtil.UninstallIxnotroService(brand);
                ServiceUtil.UninstallNotifyService(brand);

                Thread.Sleep(1000);

                // This runs after both uninstalls and before installing, so the services are
                // registered again only after the processes are killed.
                ServiceUtil.KillServiceProcessWithPlayers();

                Thread.Sleep(1000);

                File.AppendAllLines(logPath, new[] { "install services" });
                ServiceUtil.InstallIxnotroService(brand);
                ServiceUtil.InstallNotifyService(brand);

                Thread.Sleep(1000);

                File.AppendAllLines(logPath, new[] { "configure services" });
                ServiceUtil.SetupIxnotroService(brand);
                ServiceUtil.SetupNotifyService(brand);

                Thread.Sleep(1000);

                File.AppendAllLines(logPath, new[] { "start services" });
                ServiceUtil.StartIxnotroService(brand);
                ServiceUtil.StartNotifyService(brand);

                Thread.Sleep(1000);
                File.AppendAllLines(logPath, new[] { "done" });
            }
            catch (Exception e)
            {
                // Both the message and the full exception text are written. Since later stages are
                // skipped, "done" never appears for a failed run.
                File.AppendAllLines(logPath, new[] { "ERROR" , e.Message, e.ToString()});
            }
        }
    }
}
