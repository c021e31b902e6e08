/*
 * Contract for a resizable, deletable frame with a native handle and a location string.
 */
using System;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer {
    public interface IFrame {
        nint GetHandle();

        string GetLocation();

        IFrame Resize(long frameSize);

        void Delete();
    }
}
