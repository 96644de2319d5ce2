/*
 * Declares Win32 imports for mapping and unmapping a read-only view of a file-mapping object and
 * for setting the process's explicit AppUserModelID, plus the parameterless CtxAoLogStop export.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrotro.CDViewer.Native
{
    internal static class NativeMethods
    {
        [Flags]
        public enum FileMapAccess : uint
        {
            FileMapRead = 0x0004,
        }

        /// <summary>
        /// SetLastError lets a caller read the Win32 error through Marshal.GetLastWin32Error when
        /// MapViewOfFile returns IntPtr.Zero.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, FileMapAccess dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, UIntPtr dwNumberOfBytesToMap);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SetCurrentProcessExplicitAppUserModelID(string appID);

        [DllImport("CtxAoLog.dll")]
        public static extern void CtxAoLogStop();
    }
}
