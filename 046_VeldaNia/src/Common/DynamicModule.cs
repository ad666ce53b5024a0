using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;

namespace VeldaNia.Common
{
    /// <summary>
    /// Loads a native library at run time and binds every public delegate field marked with
    /// DynamicModuleApi to the export of the same name. The library is freed on Dispose.
    /// </summary>
    public class DynamicModule : IDisposable
    {
        [AttributeUsage(AttributeTargets.Field)]
        public class DynamicModuleApiAttribute : Attribute
        {
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr hModule);

        private IntPtr _module;

        public DynamicModule(string path)
        {
            _module = LoadLibrary(path);
            if (_module == IntPtr.Zero)
                throw new Win32Exception(Marshal.GetLastWin32Error(), path);

            foreach (var field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!field.IsDefined(typeof(DynamicModuleApiAttribute), true))
                    continue;
                var proc = GetProcAddress(_module, field.Name);
                if (proc == IntPtr.Zero)
                    throw new EntryPointNotFoundException(field.Name + " is not exported by " + path);
                field.SetValue(this, Marshal.GetDelegateForFunctionPointer(proc, field.FieldType));
            }
        }

        public void Dispose()
        {
            if (_module == IntPtr.Zero)
                return;
            FreeLibrary(_module);
            _module = IntPtr.Zero;
        }
    }
}
