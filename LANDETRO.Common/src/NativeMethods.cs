/*
 * Declares the kernel32 file calls that LogWriter uses to open, append to and measure its log file
 * through a SafeFileHandle. A failed CreateFile yields an invalid handle rather than an exception,
 * which LogWriter detects through IsInvalid and retries on a later write.
 */
namespace LANDETRO.Common
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32.SafeHandles;

    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern SafeFileHandle CreateFile(
             String lpFileName,
             EFileAccess dwDesiredAccess,
             EFileShare dwShareMode,
             IntPtr lpSecurityAttributes,
             ECreationDisposition dwCreationDisposition,
             EFileAttributes dwFlagsAndAttributes,
             IntPtr hTemplateFile);

        [DllImport("kernel32.dll")]
        internal static extern bool WriteFile(
            SafeFileHandle hFile,
            byte[] lpBuffer,
            uint nNumberOfBytesToWrite,
            out uint lpNumberOfBytesWritten,
            [In] IntPtr lpOverlapped);

        /// <summary>
        /// A false return leaves the size unknown, and LogWriter then skips rolling for that call.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern bool GetFileSizeEx(
            SafeFileHandle hFile,
            out long lpFileSize);
    }
}
