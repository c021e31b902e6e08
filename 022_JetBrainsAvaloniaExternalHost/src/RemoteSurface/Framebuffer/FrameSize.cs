/*
 * Holds a frame width and height, clamping each to at least 1, so a zero or negative value becomes
 * 1.
 */
using System;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer
{
    /// <summary>
    /// Represent frame size wrapper.
    /// </summary>
    public readonly struct FrameSize
    {
        public readonly int Width;
        public readonly int Height;

        public FrameSize(int width, int height)
        {
            Width = Math.Max(1, width);
            Height = Math.Max(1, height);
        }
    }
}
