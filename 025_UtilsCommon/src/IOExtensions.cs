/*
 * Path and directory helpers: one turns a file's full path into a path relative to a given base,
 * and the others delete a directory tree. The delete helpers report each failure to an optional
 * callback and can retry the whole deletion a set number of times.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace UtilsCommon
{
    public static class IOExtensions
    {
        /// <summary>
        /// Both paths go through Uri, so MakeRelativeUri does the work. A base without a trailing
        /// separator is read as a file: from C:\a\b to C:\a\b\c.txt gives b\c.txt, while a base of
        /// C:\a\b\ gives c.txt.
        /// </summary>
        public static string MakeRelativePath(this FileInfo fi, string fromPath)
        {
            string toPath = fi.FullName;

            if (String.IsNullOrEmpty(fromPath)) throw new ArgumentNullException("fromPath");
            if (String.IsNullOrEmpty(toPath)) throw new ArgumentNullException("toPath");

            Uri fromUri = new Uri(fromPath);
            Uri toUri = new Uri(toPath);

            if (fromUri.Scheme != toUri.Scheme) { return toPath; } // path can't be made relative.

            // Unescaping turns sequences such as %20 back into plain characters.
            string result = Uri.UnescapeDataString(fromUri.MakeRelativeUri(toUri).ToString());
            if (toUri.Scheme.Equals("file", StringComparison.InvariantCultureIgnoreCase))
            {
                result = result.Replace(Path.AltDirectorySeparatorChar,
                                        Path.DirectorySeparatorChar);
            }
            return result;
        }

        /// <summary>
        /// Sleeps 100 ms after each failed attempt, including the last one; a numTries of zero or
        /// less does nothing.
        /// </summary>
        public static void ForceDeleteAll(this DirectoryInfo di, int numTries, Action<Exception> onErr = null)
        {
            for (int i = 0; i < numTries; i++)
            {
                if (di.DeleteAll(onErr)) 
                    break;
                Thread.Sleep(100);
            }
        }

        public static bool DeleteAll(this DirectoryInfo di, Action<Exception> onErr = null)
        {
            // Files are deleted one by one first, so a failure on one is reported and the rest
            // still go. The listing is outside any try, so a missing directory throws to the
            // caller.
            var files = Directory.GetFiles(di.FullName, "*", SearchOption.AllDirectories).ToList();
            files.ForEach(i => {
                try
                {
                    File.Delete(i);
                }
                catch (Exception e)
                {
                    onErr?.Invoke(e);
                }
            });
            try
            {
                di.Delete(true);
                // True only when the recursive delete of the whole tree succeeds.
                return true;
            }
            catch (Exception e)
            {
                onErr?.Invoke(e);
            }
            return false;
        }
    }
}
