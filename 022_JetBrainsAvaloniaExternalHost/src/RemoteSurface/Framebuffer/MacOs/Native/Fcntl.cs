/*
 * macOS open flags and permission bits for shm_open. Its O_CREAT differs from the Linux class, so
 * the two classes can't be swapped.
 */
namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.MacOs.Native {
    internal static class Fcntl {
        public const int O_RDWR = 0x2;
        public const int O_CREAT = 0x200;
        
        public const int S_IWUSR = 0x80;
        public const int S_IRUSR = 0x100;
    }
}
