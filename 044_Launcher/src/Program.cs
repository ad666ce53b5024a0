/*
 * Launches Ixnotro.exe after first starting a cleanup tool when an old Lorvetia folder exists
 * under Program Files (x86). Errors in the cleanup step are caught, so the final launch still
 * runs.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace Launcher
{
    class Program
    {
        static void Log(string str)
        {
        }

        static void Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            try
            {
                var oldLorvetiaPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Lorvetia", "Lorvetia Light v.3");
                Log(oldLorvetiaPath);
                if (Directory.Exists(oldLorvetiaPath))
                {
                    CleanLegacy(oldLorvetiaPath);
                }
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
            }

            // This call sits outside the try block, so any exception here is not caught locally.
            Process.Start("Ixnotro.exe");
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Log(e?.ToString());
        }

        private static void CleanLegacy(string toRemove)
        {
            try
            {
                // The tool is resolved against the current working directory, which may differ
                // from the launcher's own folder.
                var cleanupPath = Path.Combine(Environment.CurrentDirectory, "LorvetiaInstallCleanup.exe");
                Log("EXECUTING: " + cleanupPath);
                // The folder is wrapped in quotes so its spaces stay one argument; the launcher
                // does not wait for the tool to finish.
                Process.Start(cleanupPath, "\"" + toRemove + "\"");
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
            }
        }
    }
}
