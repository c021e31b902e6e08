/*
 * P/Invoke bindings for POSIX shared memory on macOS. They mirror the Linux set but load shm_open,
 * shm_unlink, ftruncate, mmap and munmap from the C library. These calls set last error so errno
 * can be read through Marshal.GetLastWin32Error.
 */
using System;
using System.Runtime.InteropServices;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.MacOs.Native {
    internal static class CLib {
        private const string C = "c";
        private const string Libc = "libc";
        
        [DllImport(C, EntryPoint = "shm_open", SetLastError = true)]
        public static extern int ShmOpen(string name, int oFlag, int mode);

        [DllImport(C, EntryPoint = "shm_unlink", SetLastError = true)]
        public static extern int ShmUnlink(string name);

        [DllImport(C, EntryPoint = "ftruncate", SetLastError = true)]
        public static extern void FTruncate(int fd, long length);

        [DllImport(C, EntryPoint = "mmap", SetLastError = true)]
        public static extern nint MMap(nint addr, long length, int prot, int flags, int fd, long offset);

        [DllImport(C, EntryPoint = "munmap", SetLastError = true)]
        public static extern int MUnmap(nint addr, long length);

        /// <summary>
        /// Without SetLastError, so closing leaves the last error of an mmap before it.
        /// </summary>
        [DllImport(Libc, EntryPoint = "close")]
        public static extern int Close(int fd);

        /// <summary>
        /// Returns a pointer to a native ANSI string that the caller must marshal itself.
        /// </summary>
        [DllImport(Libc, EntryPoint = "strerror", CharSet = CharSet.Ansi)]
        public static extern IntPtr StrError(int errNum);
    }
}
