/*
 * Writes to the console; the exception overload prints the ToString output, including type and
 * stack trace.
 */
using System;

namespace BatchTool
{
    public static class Logger
    {
        public static void Log(string msg)
        {
            Console.WriteLine(msg);
        }
        public static void Log(Exception err)
        {
            Console.WriteLine(err);
        }
    }
}
