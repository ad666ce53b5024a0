using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Loggers;

namespace Ixnotro.Core.Engine
{
    internal static class ProcessExtensions
    {
        private const uint InvalidSessionId = 0xFFFFFFFF;
        private const uint MaximumAllowed = 0x02000000;
        private const int SecurityImpersonation = 2;
        private const int TokenPrimary = 1;
        private const uint CreateUnicodeEnvironment = 0x00000400;

        /// <summary>
        /// Starts the program from the working folder with the given command line in the session of
        /// the user at the console (winsta0\default, with that user's token and environment), so
        /// that its window can be shown on the user's desktop, and returns its process id. Where no
        /// user token can be had (no one logged on, not running as LocalSystem, or not Windows) the
        /// program starts in this process's own session. The exit of the process is logged.
        /// </summary>
        public static int StartProcessAsCurrentUser(string appPath, string cmdLine, string workDir)
        {
            var path = Path.Combine(workDir, appPath);
            var userToken = GetConsoleUserToken(out var reason);
            Process proc;
            if (userToken == IntPtr.Zero)
            {
                LoggerEx.Log($"No user token ({reason}): {appPath} starts in the service's session");
                proc = Process.Start(new ProcessStartInfo(path, cmdLine)
                {
                    WorkingDirectory = workDir,
                    UseShellExecute = false
                });
            }
            else
            {
                int userProcId;
                try
                {
                    userProcId = StartAsUser(userToken, path, cmdLine, workDir);
                }
                finally
                {
                    CloseHandle(userToken);
                }

                try
                {
                    proc = Process.GetProcessById(userProcId);
                }
                catch (ArgumentException)
                {
                    // Already gone: the caller's watch restarts it.
                    return userProcId;
                }
            }

            var id = proc.Id;
            proc.EnableRaisingEvents = true;
            proc.Exited += (s, e) => LoggerEx.Log($"PROCESS EXIT {appPath} id:{id} code:{proc.ExitCode}");
            return id;
        }

        /// <summary>
        /// The primary token of the user logged on at the console, or IntPtr.Zero with the reason
        /// why there is none.
        /// </summary>
        private static IntPtr GetConsoleUserToken(out string reason)
        {
            reason = null;
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                reason = "not Windows";
                return IntPtr.Zero;
            }

            var sessionId = WTSGetActiveConsoleSessionId();
            if (sessionId == InvalidSessionId)
            {
                reason = "no console session";
                return IntPtr.Zero;
            }

            // Fails when no user is logged on in the session or the caller is not LocalSystem.
            if (!WTSQueryUserToken(sessionId, out var impersonationToken))
            {
                reason = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                return IntPtr.Zero;
            }

            try
            {
                if (!DuplicateTokenEx(impersonationToken, MaximumAllowed, IntPtr.Zero, SecurityImpersonation, TokenPrimary, out var primaryToken))
                {
                    reason = new Win32Exception(Marshal.GetLastWin32Error()).Message;
                    return IntPtr.Zero;
                }

                return primaryToken;
            }
            finally
            {
                CloseHandle(impersonationToken);
            }
        }

        private static int StartAsUser(IntPtr userToken, string path, string cmdLine, string workDir)
        {
            if (!CreateEnvironmentBlock(out var environment, userToken, false))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            try
            {
                var startupInfo = new STARTUPINFO { lpDesktop = @"winsta0\default" };
                startupInfo.cb = Marshal.SizeOf(startupInfo);
                // The command line repeats the program path, as a program expects its own name
                // first; it goes in a buffer because CreateProcessAsUser may write to it.
                if (!CreateProcessAsUser(userToken, path, new StringBuilder($"\"{path}\" {cmdLine}"), IntPtr.Zero, IntPtr.Zero, false,
                        CreateUnicodeEnvironment, environment, workDir, ref startupInfo, out var processInfo))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                CloseHandle(processInfo.hThread);
                CloseHandle(processInfo.hProcess);
                return processInfo.dwProcessId;
            }
            finally
            {
                DestroyEnvironmentBlock(environment);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(uint sessionId, out IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr existingToken, uint desiredAccess, IntPtr tokenAttributes,
            int impersonationLevel, int tokenType, out IntPtr newToken);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool CreateEnvironmentBlock(out IntPtr environment, IntPtr token, bool inherit);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool DestroyEnvironmentBlock(IntPtr environment);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessAsUser(IntPtr token, string applicationName, StringBuilder commandLine,
            IntPtr processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags,
            IntPtr environment, string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
