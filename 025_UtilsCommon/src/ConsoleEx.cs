using System;

namespace UtilsCommon
{
    public static class ConsoleEx
    {
        /// <summary>
        /// Writes the value to the console and hands it on, so it can end a call chain.
        /// </summary>
        public static T ConsoleDebug<T>(this T self)
        {
            Console.WriteLine(self);
            return self;
        }
    }
}
