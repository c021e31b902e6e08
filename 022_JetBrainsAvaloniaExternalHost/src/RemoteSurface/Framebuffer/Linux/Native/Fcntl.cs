/*
 * Linux open flags and permission bits for shm_open. O_CREAT has a different value in the macOS
 * class.
 */
namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.Linux.Native {
    internal static class Fcntl {
        public const int O_RDWR = 0x2;
        public const int O_CREAT = 0x40;
        
        public const int S_IWUSR = 0x80;
        public const int S_IRUSR = 0x100;
    }
}
