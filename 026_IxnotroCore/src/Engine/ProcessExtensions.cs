using System;
using System.Diagnostics;
using System.IO;
using Loggers;

namespace Ixnotro.Core.Engine
{
    internal static class ProcessExtensions
    {
        /// <summary>
        /// Starts the program from the working folder with the given command line and returns its
        /// process id; the exit of the process is logged.
        /// </summary>
        public static int StartProcessAsCurrentUser(string appPath, string cmdLine, string workDir)
        {
            var proc = Process.Start(new ProcessStartInfo(Path.Combine(workDir, appPath), cmdLine)
            {
                WorkingDirectory = workDir,
                UseShellExecute = false
            });

            var id = proc.Id;
            proc.EnableRaisingEvents = true;
            proc.Exited += (s, e) => LoggerEx.Log($"PROCESS EXIT {appPath} id:{id} code:{proc.ExitCode}");
            return id;
        }
    }
}
