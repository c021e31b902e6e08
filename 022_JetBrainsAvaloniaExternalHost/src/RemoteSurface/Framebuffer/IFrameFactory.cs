/*
 * Contract for creating a frame for a window title at a given size.
 */
using JetBrains.Annotations;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer {
    public interface IFrameFactory {
        IFrame CreateFrame([NotNull] string windowTitle, long frameSize);
    }
}
