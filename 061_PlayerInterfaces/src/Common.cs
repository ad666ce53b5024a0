/*
 * Wraps a Win32 named file mapping so that two sides can share a fixed block of Size bytes, and
 * adds a small helper that runs a callback when it is disposed. A CMemoryMappedFile either creates
 * the mapping through its public constructor, which throws on failure, or attaches to an existing
 * one through Open, which returns null on failure. The handle it keeps is the only state its
 * methods share. Read and Write each map a fresh view, copy the block and unmap the view before
 * returning, while GetBytesBuffer hands the view to the caller inside a Disposable<IntPtr> that
 * unmaps it on dispose.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using UtilsDisposables;
using UtilsWinApi;

namespace Player.Interfaces
{
    /// <summary>
    /// Runs the supplied action on Value when disposed; a null action is allowed and is simply
    /// skipped.
    /// </summary>
    public class Disposable<T> : DisposableBase
    {
        public T Value { get; }

        private Action<T> _onDispose;
        public Disposable(T value, Action<T> onDispose)
        {
            _onDispose = onDispose;
            Value = value;
        }

        protected override void Dispose(bool disposing)
        {
            // Only explicit disposal runs the callback; the finalization path, where disposing is
            // false, leaves Value untouched.
            if (!disposing)
                return;
            _onDispose?.Invoke(Value);
        }
    }

    public class CMemoryMappedFile : DisposableBase
    {
        #region Properties
        public IntPtr _hMMF { get; private set; } = IntPtr.Zero;
        public int Size { get; }
        public string Name { get; }
        public bool Valid => _hMMF != IntPtr.Zero;
        /// <summary>
        /// Only the creating constructor fills this from GetSystemInfo; an instance returned by
        /// Open keeps 0.
        /// </summary>
        public uint _AllocationGranularity;
        #endregion

        #region Fields
        private BinaryFormatter _Formatter = new BinaryFormatter();
        #endregion

        #region Constructors
        /// <summary>
        /// Attaches to a mapping that already exists under name. size is not checked against that
        /// mapping, and every later copy uses it, so it must match the size the creator used.
        /// </summary>
        public static CMemoryMappedFile Open(string name, int size)
        {
            var hMMF = Win32API.OpenFileMapping(Win32API.FileMapAccess.AllAccess, false, name);
            // On failure only a console message is written; the instance built with a zero handle
            // is then invalid, so null is returned.
            if (hMMF == IntPtr.Zero)
                Console.WriteLine("Mem file == intptr.zero");
            var mMF = new CMemoryMappedFile(hMMF, name, size);
            if (!mMF.Valid)
                return null;
            return mMF;
        }

        private CMemoryMappedFile(IntPtr mmf, string name, int size)
        {
            _hMMF = mmf;
            Size = size;
            Name = name;
        }

        public CMemoryMappedFile(string name, int size)
        {
            Size = size;
            Name = name;
            _hMMF = Win32API.CreateFileMapping(null, Win32API.FileMapProtection.PageReadWrite, Size, Name);

            // The parameterless Win32Exception picks up the last Win32 error, so the throw has to
            // come straight after the call.
            if (_hMMF == IntPtr.Zero)
            {
                throw new System.ComponentModel.Win32Exception(); //Mem file
            }
            Win32API.SYSTEM_INFO sysInfo = new Win32API.SYSTEM_INFO();
            Win32API.GetSystemInfo(ref sysInfo);
            _AllocationGranularity = sysInfo.dwAllocationGranularity;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Copies the whole shared block into Buffer and returns the count read. Buffer must hold
        /// at least Size bytes, or the stream read throws ArgumentException. The view is unmapped
        /// in finally even when mapping or reading fails.
        /// </summary>
        public unsafe int Read(byte[] Buffer)
        {
            var buffer = IntPtr.Zero;
            try
            {
                buffer = Win32API.MapViewOfFile(_hMMF, Win32API.FileMapAccess.PageRead,
                    0, Size);
                if (buffer == IntPtr.Zero)
                    throw new System.ComponentModel.Win32Exception();
                byte* pMemory = (byte*)buffer.ToPointer();
                var MMS = new UnmanagedMemoryStream(pMemory, Size, Size, FileAccess.Read);
                return MMS.Read(Buffer, 0, Size);
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                    Win32API.UnmapViewOfFile(buffer);
            }
        }

        /// <summary>
        /// Copies exactly Size bytes from ptrByte into the shared block, so ptrByte must point at
        /// Size readable bytes. The flush runs before the view is unmapped in finally.
        /// </summary>
        public unsafe void Write(IntPtr ptrByte)
        {
            IntPtr buffer = IntPtr.Zero;
            try
            {
                buffer = Win32API.MapViewOfFile(_hMMF, Win32API.FileMapAccess.PageWrite, 0, Size);
                if (buffer == IntPtr.Zero)
                    throw new System.ComponentModel.Win32Exception();
                byte* pMemory = (byte*)buffer.ToPointer();
                var MMS = new UnmanagedMemoryStream(pMemory, Size, Size, FileAccess.Write);
                var source = new UnmanagedMemoryStream((byte*)ptrByte.ToPointer(), Size);
                source.CopyTo(MMS);
                Win32API.FlushViewOfFile(buffer, Size);
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                    Win32API.UnmapViewOfFile(buffer);
            }
        }

        /// <summary>
        /// A mapping failure is not checked here: Value may be IntPtr.Zero, which the caller must
        /// test, and disposing then skips the unmap. The view stays mapped until the returned
        /// object is disposed.
        /// </summary>
        public Disposable<IntPtr> GetBytesBuffer()
        {
            return new Disposable<IntPtr>(Win32API.MapViewOfFile(_hMMF, Win32API.FileMapAccess.PageRead, 0, Size),
                v =>
                {
                    if (v != IntPtr.Zero)
                        Win32API.UnmapViewOfFile(v);
                });
        }
        /// <summary>
        /// Closing the handle once and then zeroing it makes Valid false and lets a second Dispose
        /// do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            if (_hMMF != System.IntPtr.Zero)
                Win32API.CloseHandle(_hMMF);
            _hMMF = IntPtr.Zero;
        }
        #endregion
    }


    /// <summary>
    /// A serializable settings object: framesBufferBefore and framesBufferAfter start at 15 and 45,
    /// and the other fields start at 0.
    /// </summary>
    [Serializable]
    public class Enums
    {
        public Enums()
        {

        }
        public int fps;
        public int bitrate;
        public int framesBufferBefore = 15;
        public int framesBufferAfter = 45;
        public int skipMode;
        public int recordingMode;
    }
    public class FrameInfo : IDisposable
    {
        public byte[] Bytes;
        public int Width;
        public int Height;
        public int OriginWidth;
        public int OriginHeight;
        public int Stride;
        public int Size;
        public double Timestamp;

        /// <summary>
        /// Only drops the byte array reference; the size and time fields keep their values.
        /// </summary>
        public void Dispose()
        {
            Bytes = null;
        }
    }
    /// <summary>
    /// Both binary and data contract serialization are enabled. Parameter is typed object, so
    /// Action does not fix its runtime type.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class CommandInfo
    {
        public CommandInfo(Actions action, object param)
        {
            Action = action;
            Parameter = param;
        }
        [System.Runtime.Serialization.DataMemberAttribute]
        public object Parameter;
        [System.Runtime.Serialization.DataMemberAttribute]
        public Actions Action;
    }
    /// <summary>
    /// Values follow declaration order, from Remove = 0 to Minimize = 13. Because CommandInfo
    /// serializes Action, inserting a member in the middle shifts the numbers of all members after
    /// it.
    /// </summary>
    public enum Actions
    {
        Remove,
        ChannelSettings,
        RecordingSettings,
        VideoAnalytics,
        Statistics,
        StatisticsClose,
        Archive,
        ArchiveClose,
        Reconnect,
        Calibration,
        Heatmap,
        Trackmap,
        Maximize,
        Minimize
    }
}
