// Stand-in for the Windows Script Host COM library (IWshRuntimeLibrary): the shortcut that
// 048 StateInfoViewModel creates, written as a Windows shell link (.lnk) file.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }

    public class WshShell
    {
        /// <summary>As the COM method does, returns the shortcut as an object to cast.</summary>
        public object CreateShortcut(string pathLink) => new WshShortcut(pathLink);
    }

    internal class WshShortcut : IWshShortcut
    {
        private static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");
        private const int HasLinkInfo = 0x02, HasWorkingDir = 0x10, IsUnicode = 0x80;

        public WshShortcut(string fullName) => FullName = fullName;

        public string FullName { get; }
        public string TargetPath { get; set; } = "";
        public string WorkingDirectory { get; set; } = "";

        /// <summary>
        /// Writes the shell link header, a LinkInfo with the target as local base path, and the
        /// working directory as string data.
        /// </summary>
        public void Save()
        {
            using (var w = new BinaryWriter(File.Create(FullName)))
            {
                w.Write(0x4C);
                w.Write(LinkClsid.ToByteArray());
                w.Write(HasLinkInfo | IsUnicode | (string.IsNullOrEmpty(WorkingDirectory) ? 0 : HasWorkingDir));
                w.Write(0);                 // file attributes
                w.Write(new byte[24]);      // creation, access, write times
                w.Write(0);                 // file size
                w.Write(0);                 // icon index
                w.Write(1);                 // SW_SHOWNORMAL
                w.Write((short)0);          // hot key
                w.Write(new byte[10]);      // reserved

                var basePath = Encoding.Default.GetBytes(TargetPath + "\0");
                const int headerSize = 0x1C, volumeIdSize = 0x11;
                w.Write(headerSize + volumeIdSize + basePath.Length + 1);
                w.Write(headerSize);
                w.Write(1);                 // VolumeIDAndLocalBasePath
                w.Write(headerSize);        // VolumeID offset
                w.Write(headerSize + volumeIdSize);
                w.Write(0);                 // no network link
                w.Write(headerSize + volumeIdSize + basePath.Length);
                w.Write(volumeIdSize);
                w.Write(3);                 // DRIVE_FIXED
                w.Write(0);                 // serial number
                w.Write(0x10);              // label offset
                w.Write((byte)0);           // empty label
                w.Write(basePath);
                w.Write((byte)0);           // empty common path suffix

                if (!string.IsNullOrEmpty(WorkingDirectory))
                {
                    w.Write((short)WorkingDirectory.Length);
                    w.Write(Encoding.Unicode.GetBytes(WorkingDirectory));
                }
                w.Write(0);                 // terminal block
            }
        }
    }
}
