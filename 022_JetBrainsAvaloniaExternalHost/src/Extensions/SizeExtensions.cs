/*
 * Helpers for scaling pixel sizes and comparing framebuffer resolutions.
 */
using Avalonia;
using JetBrains.Rider.Model;

namespace JetBrains.AvaloniaExternal.Host.Extensions {
    public static class SizeExtensions {
        /// <summary>
        /// Each dimension is multiplied and then truncated toward zero, so 101 by 50 at 1.5 gives
        /// 151 by 75.
        /// </summary>
        public static PixelSize Mul(this PixelSize size, double multiplier) =>
            new PixelSize((int) (size.Width * multiplier), (int) (size.Height * multiplier));

        /// <summary>
        /// True if either dimension grows, even when the other shrinks.
        /// </summary>
        public static bool IsLessThan(this Resolution oldResolution, Resolution newResolution) =>
            oldResolution.FramebufferWidth < newResolution.FramebufferWidth ||
            oldResolution.FramebufferHeight < newResolution.FramebufferHeight;
    }
}
