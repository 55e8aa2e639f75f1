/*
 * Declares the kernel32 calls for creating a named pipe, waiting for and ending client
 * connections, and opening a file or pipe by name. Pipes and files are passed as SafeFileHandle.
 * SetLastError on every import lets a caller read the Win32 error after a failed call.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace NativeFileMethods
{
    /// <summary>
    /// kernel32 named pipe and file calls used by the pipe Server and Client.
    /// </summary>
    internal static class NativeFileMethods
    {
        /// <summary>
        /// With CharSet.Unicode, this binds the wide-character CreateNamedPipeW, so the pipe name
        /// is passed as UTF-16.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern SafeFileHandle CreateNamedPipe(string pipeName, uint openMode, int pipeMode, int maxInstances, int outBufferSize, int inBufferSize, int defaultTimeOut, IntPtr securityAttributes);

        /// <summary>
        /// Returns nonzero on success. A zero overlapped pointer makes the wait for a client
        /// synchronous.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int ConnectNamedPipe(SafeFileHandle namedPipe, IntPtr overlapped);

        /// <summary>
        /// With wait set to true, this blocks until the overlapped operation ends, after which
        /// bytesTransferred is set.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool GetOverlappedResult(SafeFileHandle file, IntPtr overlapped, out int bytesTransferred, bool wait);

        /// <summary>
        /// Ends the current client connection so the same pipe instance can accept another through
        /// ConnectNamedPipe.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool DisconnectNamedPipe(SafeFileHandle namedPipe);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CloseHandle(SafeFileHandle handle);

        /// <summary>
        /// The caller reads the error with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr template);
    }
}
