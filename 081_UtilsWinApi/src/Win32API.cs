using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UtilsWinApi
{
    /// <summary>
    /// kernel32/user32 declarations for window parenting and named shared memory, with wrappers
    /// that take the sizes and offsets as plain integers.
    /// </summary>
    public static class Win32API
    {
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        [Flags]
        public enum FileMapAccess : uint
        {
            PageWrite = 0x0002,
            PageRead = 0x0004,
            AllAccess = 0x000F001F
        }

        [Flags]
        public enum FileMapProtection : uint
        {
            PageReadWrite = 0x04
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public int Width => Right - Left;
            public int Height => Bottom - Top;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEM_INFO
        {
            public ushort wProcessorArchitecture;
            public ushort wReserved;
            public uint dwPageSize;
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public UIntPtr dwActiveProcessorMask;
            public uint dwNumberOfProcessors;
            public uint dwProcessorType;
            public uint dwAllocationGranularity;
            public ushort wProcessorLevel;
            public ushort wProcessorRevision;
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetActiveWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

        [DllImport("kernel32.dll")]
        public static extern void GetSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr CreateFileMapping(IntPtr hFile, IntPtr lpAttributes,
            FileMapProtection flProtect, uint dwMaximumSizeHigh, uint dwMaximumSizeLow, string lpName);

        /// <summary>
        /// Maps the file, or the paging file when file is null, with a maximum size of maxSize
        /// bytes. An existing mapping of that name is opened instead.
        /// </summary>
        public static IntPtr CreateFileMapping(FileStream file, FileMapProtection protection, long maxSize, string name)
        {
            var hFile = file == null ? INVALID_HANDLE_VALUE : file.SafeFileHandle.DangerousGetHandle();
            return CreateFileMapping(hFile, IntPtr.Zero, protection,
                (uint) ((ulong) maxSize >> 32), (uint) ((ulong) maxSize & 0xFFFFFFFF), name);
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr OpenFileMapping(FileMapAccess dwDesiredAccess,
            [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, FileMapAccess dwDesiredAccess,
            uint dwFileOffsetHigh, uint dwFileOffsetLow, UIntPtr dwNumberOfBytesToMap);

        /// <summary>
        /// Maps size bytes from offset, which must be a multiple of the allocation granularity.
        /// </summary>
        public static IntPtr MapViewOfFile(IntPtr hFileMapping, FileMapAccess access, long offset, int size)
        {
            return MapViewOfFile(hFileMapping, access,
                (uint) ((ulong) offset >> 32), (uint) ((ulong) offset & 0xFFFFFFFF), (UIntPtr) (uint) size);
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FlushViewOfFile(IntPtr lpBaseAddress, UIntPtr dwNumberOfBytesToFlush);

        public static bool FlushViewOfFile(IntPtr lpBaseAddress, int size)
        {
            return FlushViewOfFile(lpBaseAddress, (UIntPtr) (uint) size);
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        private static extern void CopyMemory(IntPtr dest, IntPtr src, UIntPtr count);

        public static void CopyMemory(IntPtr dest, IntPtr src, int count)
        {
            CopyMemory(dest, src, (UIntPtr) (uint) count);
        }

        [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr memcpy(IntPtr dest, IntPtr src, UIntPtr count);

        public static IntPtr memcpy(IntPtr dest, IntPtr src, uint count)
        {
            return memcpy(dest, src, (UIntPtr) count);
        }
    }
}
