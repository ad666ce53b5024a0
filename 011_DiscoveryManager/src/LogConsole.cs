/*
 * Writes log lines to standard output, each prefixed with the name of the assembly that contains
 * this code.
 */
using System;
using System.Reflection;

namespace DiscoveryManager
{
    public static class LogConsole
    {
        public static string Console(this string message)
        {
            System.Console.WriteLine(GetHeader() + "    " + message);
            return message;
        }

        static string GetHeader()
        {
            var assembly = Assembly.GetExecutingAssembly().GetName().Name;
            return "Assembly: " + assembly;
        }

        /// <summary>
        /// Frames the exception with a dashed separator, the caller's context text and the assembly
        /// header, and returns err so it can be chained or rethrown.
        /// </summary>
        public static Exception Console(this Exception err, string msg)
        {
            System.Console.WriteLine(Environment.NewLine
              + "---------------------------------------------------"
              + msg
              + Environment.NewLine
              + Environment.NewLine
              + GetHeader()
              + Environment.NewLine
              + err?.ToString()
              + Environment.NewLine
              + err?.ToString());
            return err;
        }
    }
}
