/*
 * Adds LogConsole extension methods to strings and exceptions. The compiler fills the caller-info
 * parameters, so each message is tagged with the calling member, line number and file name and
 * then handed to the LogConsole class to be printed.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace DiscoveryManagerProxy
{
    internal static class Extensions
    {
        public static String LogConsole(
            this String msg,
            [CallerMemberName] string member = "",
            [CallerFilePath] string filepath = "",
            [CallerLineNumber] int num = 0)
        {
            var info = new FileInfo(filepath);

            // The class name must be written out in full here, because inside this class the bare
            // name LogConsole refers to these methods.
            DiscoveryManagerProxy.LogConsole.Console(
                string.Format(
                    "{0} : {1}  {2}  {3}",
                    msg, member, num, info.Name));

            return msg;
        }

        public static Exception LogConsole(
            this Exception err,
            [CallerMemberName] string member = "",
            [CallerFilePath] string filepath = "",
            [CallerLineNumber] int num = 0)
        {
            var info = new FileInfo(filepath);

            err.Console(
                string.Format(" : {0}  {1}  {2}", member, num, info.Name));

            return err;
        }
    }
}
