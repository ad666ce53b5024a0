/*
 * Writes image bytes into a directory without overwriting existing files. One overload prunes
 * older files by creation time and writes on a background task, returning before the write; the
 * other writes synchronously.
 */
using Loggers;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Common.Utils
{
    public static class ImageUtil
    {
        public static void SaveImage(string dir, string fileName, byte[] bytes, int maxCount, params string[] extensions)
        {
            // The copy lets the caller reuse its array at once; the task's result is discarded, so
            // every failure is silent.
            var tosave = bytes.ToArray();
            bytes = null;

            Task.Run(() =>
            {
                try
                {
                    DeleteOldest(dir, maxCount, extensions ?? new string[] { });
                    fileName = Path.Combine(dir, fileName ?? "");
                    if (File.Exists(fileName))
                        return true;

                    using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    {
                        file.Write(tosave, 0, tosave.Length);
                        return true;
                    }
                }
                catch { return false; }
                finally
                {
                    tosave = null;
                }
            });
        }

        public static void SaveImage(string dir, string fileName, byte[] bytes)
        {
            try
            {
                fileName = Path.Combine(dir, fileName);
                if (File.Exists(fileName))
                    return;

                using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    file.Write(bytes, 0, bytes.Length);
            }
            catch { }
        }

        public static void DeleteOldest(string path, int maxCount, params string[] extensions)
        {
            // Keeps the maxCount*2 newest files by creation time and deletes the rest. Pruning
            // runs before the write, so with maxCount 5 up to 11 files can remain.
            Directory.EnumerateFiles(path).Select(it => new FileInfo(it),
         e => e.Log())
         .OrderByDescending(i => i.CreationTimeUtc).Skip(maxCount * 2).ToList()
         .ForEach(i => File.Delete(i.FullName), ex => { });
        }
    }
}
