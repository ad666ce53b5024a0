/*
 * Stops two services and then uninstalls them for the brand name read from the service resources,
 * appending each step to a log file, so that an exception is written to that log rather than
 * rethrown.
 */
using BrandContract;
using Ixnotro.Common.Configs;
using ServiceTool;
using System;
using System.IO;
using UtilsCommon;

namespace ServiceUninstall
{
    class Program
    {
        static void Main(string[] args)
        {
            var brand = (string)CommonEx.Get<string, object>(ServiceResourceLoader.InitServiceResources().ResourceDictionary, "BrandName", "");
            // The directory is created outside the try block so that AppendAllLines has a folder
            // to write to; a failure here is not caught.
            Directory.CreateDirectory(EnvironmentConfig.ServiceBaseLogsDir);
            string log_path = Path.Combine(EnvironmentConfig.ServiceBaseLogsDir, "UninstallServiceLog.txt");
            try
            {
                File.AppendAllLines(log_path, new string[]{ Environment.NewLine
                    , $"Uninstallation: {System.DateTime.Now}"
                });
                File.AppendAllLines(log_path, new string[] { "stop services" });
                ServiceUtil.StopIxnotroService(brand);
                ServiceUtil.StopNotifyService(brand);
                System.Threading.Thread.Sleep(1000);

                File.AppendAllLines(log_path, new string[] { "uninstall services" });
                ServiceUtil.UninstallIxnotroService(brand);
                ServiceUtil.UninstallNotifyService(brand);
                System.Threading.Thread.Sleep(1000);
                File.AppendAllLines(log_path, new string[] { "done" });
            }
            catch (Exception ex)
            {
                // An exception skips every later step, so a log without "done" shows where
                // uninstalling stopped.
                File.AppendAllLines(log_path, new string[] { "ERROR" + Environment.NewLine, ex.Message });
            }
        }
    }
}
