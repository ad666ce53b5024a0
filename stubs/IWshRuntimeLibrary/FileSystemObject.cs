// Stand-in for the Windows Script Host COM library (IWshRuntimeLibrary), which no registry here
// serves: the folder size that 047 PathRecycler reads, computed for real over the folder tree.
using System.IO;
using System.Linq;

namespace IWshRuntimeLibrary
{
    public class FileSystemObject
    {
        public Folder GetFolder(string folderPath) => new Folder(folderPath);
    }

    public class Folder
    {
        private readonly DirectoryInfo _dir;

        public Folder(string path)
        {
            // As the COM object does, an absent folder fails at GetFolder.
            _dir = new DirectoryInfo(path);
            if (!_dir.Exists)
                throw new DirectoryNotFoundException(path);
        }

        public string Path => _dir.FullName;

        /// <summary>Bytes held by every file in the folder and its subfolders.</summary>
        public long Size => _dir.EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
    }
}
