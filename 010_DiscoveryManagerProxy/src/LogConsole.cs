/*
 * Writes a message or an exception to standard output with a header naming the assembly that holds
 * this code. Both methods return their input, so callers can log a value inline.
 */
using System;

namespace DiscoveryManagerProxy
{
    public static class LogConsole
    {
        public static string Console(this string message)
        {
            System.Console.WriteLine(GetHeader() + " " + message);
            return message;
        }

        private static string GetHeader()
        {
            // GetExecutingAssembly gives the assembly that contains this method, not the caller's,
            // so every header shows the same name.
            return $"Assembly: " +
                   System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
        }

        public static Exception Console(this Exception err, String msg)
        {
            System.Console
                .WriteLine(
                    Environment.NewLine +
                    "===============================================" +
                    msg +
                    Environment.NewLine +
                    Environment.NewLine +
                    GetHeader() +
                    Environment.NewLine +
                    err +
                    Environment.NewLine
                    + err);
            return err;
        }
    }
}
