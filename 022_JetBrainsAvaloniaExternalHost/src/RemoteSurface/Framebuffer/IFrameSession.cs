/*
 * Contract for a session that exposes a native handle and can be released.
 */
using System;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer {
    public interface IFrameSession {
        nint GetHandle();

        void Release();
    }
}
