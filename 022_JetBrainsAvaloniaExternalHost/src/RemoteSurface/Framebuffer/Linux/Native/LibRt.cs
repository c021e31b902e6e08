/*
 * P/Invoke bindings for POSIX shared memory on Linux. shm_open, shm_unlink, ftruncate, mmap and
 * munmap come from librt.so.1, and close and strerror come from libc. Every call except strerror
 * sets last error, so errno can be read with Marshal.GetLastWin32Error right after the call.
 */
using System;
using System.Runtime.InteropServices;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.Linux.Native {
    internal static class LibRt {
        private const string Rt = "librt.so.1";
        private const string Libc = "libc";
        
        [DllImport(Rt, EntryPoint = "shm_open", SetLastError = true)]
        public static extern int ShmOpen(string name, int oFlag, int mode);

        [DllImport(Rt, EntryPoint = "shm_unlink", SetLastError = true)]
        public static extern int ShmUnlink(string name);

        [DllImport(Rt, EntryPoint = "ftruncate", SetLastError = true)]
        public static extern void FTruncate(int fd, long length);

        [DllImport(Rt, EntryPoint = "mmap", SetLastError = true)]
        public static extern nint MMap(nint addr, long length, int prot, int flags, int fd, long offset);

        [DllImport(Rt, EntryPoint = "munmap", SetLastError = true)]
        public static extern int MUnmap(nint addr, long length);

        [DllImport(Libc, EntryPoint = "close", SetLastError = true)]
        public static extern int Close(int fd);

        /// <summary>
        /// Returns a pointer to a native ANSI string, which must be converted, e.g. with
        /// Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport(Libc, EntryPoint = "strerror", CharSet = CharSet.Ansi)]
        public static extern IntPtr StrError(int errNum);
    }
}
