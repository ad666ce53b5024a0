/*
 * Waits six seconds, then deletes every file under the directory given as the first argument, and
 * finally the directory itself. If that directory is missing, nothing is deleted. A failure on one
 * file is caught so the remaining files are still tried.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using VeldaNia.Utils;

namespace LegacyInstallClean
{
    class Program
    {
        private static void Log(string str)
        {
        }

        static void Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            try
            {
                try
                {
                    NativeMethods.DisableCrashDialogs();
                }
                catch (Exception) { }

                Thread.Sleep(6000);

                // With no arguments the path is empty, which fails the existence check below and
                // ends the run.
                var LEGACY_DIR = args?.FirstOrDefault() ?? "";

                Log("LegacyInstallClean start. PATH _ " + LEGACY_DIR);

                if (!Directory.Exists(LEGACY_DIR))
                {
                    Log("DIR MOT EXIST " + LEGACY_DIR);

                    return;
                }

                // The list is built before any deletion, so enumeration never walks directories
                // while their files are being removed.
                var allfiles = Directory.EnumerateFiles(LEGACY_DIR, "*.*", SearchOption.AllDirectories).ToList();

                allfiles.ForEach(f =>
                {
                    try
                    {
                        File.Delete(f);

                        Log("deleted: " + f);
                    }
                    catch (Exception e) { Log("can't delete: " + f); Log(e.ToString()); }
                });

                // Recursive delete removes the emptied subdirectories. If a file survived the
                // loop, this can throw, and the outer catch handles it.
                Directory.Delete(LEGACY_DIR, true);
            }
            catch (Exception e)
            {
                Log(e.ToString());
            }


        }

        /// <summary>
        /// Receives exceptions that escape the try in Main.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Log(e.ToString());
        }
    }
}
