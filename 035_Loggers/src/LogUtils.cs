/*
 * Turns a caller's source path into a fixed 40-character label for log lines.
 */
namespace Loggers
{
    using System;
    using System.IO;
    using System.Linq;

    public static class LogUtils
    {
        /// <summary>
        /// given caller, return file name
        /// return 40 chars
        /// </summary>
        public static string GetFileName(string caller)
        {
            var name = "NONE";
            try
            {
                if (!string.IsNullOrWhiteSpace(caller))
                {
                    name = Path.GetFileName(caller);
                }

                var lengh = Math.Min(name.Length, 40);
                var x1 = name.Substring(0, lengh);
                x1 = "[**" + x1 + "**]";
                // Example: "/src/Foo.cs" gives "[  Foo.cs  ]" followed by 28 underscores. Spaces
                // inside the name also become underscores, and names over 34 characters lose the
                // closing bracket to the cut. A null or blank caller yields a label for "NONE".
                return string.Format("{0,-40}", x1).Substring(0, 40).Replace(" ", "_").Replace("*", " ");
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
    }
}
