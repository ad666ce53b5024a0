// Stand-in for the Windows API Code Pack shell library, which no registry here serves: a file's
// name, path, creation date, media duration and thumbnail, as the product reads them. The
// duration is read from an AVI file's main header; the thumbnail of an image file is the image
// itself, of any other file a blank picture (no video decoder is at hand here).
using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFile : IDisposable
    {
        private ShellFile(string path)
        {
            Path = System.IO.Path.GetFullPath(path);
            Properties = new ShellProperties(Path);
            Thumbnail = new ShellThumbnail(Path);
        }

        public static ShellFile FromFilePath(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException(path);
            return new ShellFile(path);
        }

        public string Name => System.IO.Path.GetFileName(Path);

        public string Path { get; }

        public ShellProperties Properties { get; }

        public ShellThumbnail Thumbnail { get; }

        public void Dispose()
        {
        }
    }

    public class ShellProperty<T>
    {
        public ShellProperty(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    public class ShellProperties
    {
        internal ShellProperties(string path)
        {
            System = new PropertySystem(path);
        }

        public PropertySystem System { get; }
    }

    public class PropertySystem
    {
        internal PropertySystem(string path)
        {
            DateCreated = new ShellProperty<DateTime?>(File.GetCreationTime(path));
            Media = new PropertySystemMedia(path);
        }

        public ShellProperty<DateTime?> DateCreated { get; }

        public PropertySystemMedia Media { get; }
    }

    public class PropertySystemMedia
    {
        internal PropertySystemMedia(string path)
        {
            Duration = new ShellProperty<ulong?>(ReadAviDuration(path));
        }

        /// <summary>
        /// In 100-nanosecond units, as the shell gives it; null when the file is no readable AVI.
        /// </summary>
        public ShellProperty<ulong?> Duration { get; }

        private static ulong? ReadAviDuration(string path)
        {
            try
            {
                using (var reader = new BinaryReader(File.OpenRead(path)))
                {
                    // RIFF 'AVI ' LIST 'hdrl' 'avih': the main header starts at byte 32 with the
                    // microseconds per frame; the total frame count is its fifth field.
                    var head = reader.ReadBytes(32);
                    if (head.Length < 32 || Encoding.ASCII.GetString(head, 0, 4) != "RIFF"
                        || Encoding.ASCII.GetString(head, 8, 4) != "AVI " || Encoding.ASCII.GetString(head, 24, 4) != "avih")
                        return null;
                    var microSecPerFrame = reader.ReadUInt32();
                    reader.ReadBytes(12);
                    var totalFrames = reader.ReadUInt32();
                    return (ulong)microSecPerFrame * totalFrames * 10;
                }
            }
            catch (IOException)
            {
                return null;
            }
        }
    }

    public class ShellThumbnail
    {
        private readonly string _path;

        internal ShellThumbnail(string path)
        {
            _path = path;
        }

        /// <summary>
        /// A new bitmap on each call; the caller disposes it.
        /// </summary>
        public Bitmap Bitmap
        {
            get
            {
                try
                {
                    using (var image = Image.FromFile(_path))
                        return new Bitmap(image);
                }
                catch (OutOfMemoryException)
                {
                    // GDI+ reports a file that is no image this way.
                    return new Bitmap(256, 144);
                }
            }
        }
    }
}
