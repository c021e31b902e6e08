/*
 * macOS protection and sharing flags for mmap.
 */
namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.MacOs.Native {
    internal static class MMan {
        public const int PROT_READ = 0x1;
        public const int PROT_WRITE = 0x2;
        public const int MAP_SHARED = 0x01;
    }
}
