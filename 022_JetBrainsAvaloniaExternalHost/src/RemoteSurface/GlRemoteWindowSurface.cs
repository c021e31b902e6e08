/*
 * Gives a remote window surface an OpenGL path. The constructor passes its window id, server
 * model, scheduler, framebuffer storage and lifetime unchanged to RemoteWindowSurface. The
 * IGlPlatformSurface member CreateGlRenderTarget then returns an OffscreenGlRenderTarget built on
 * the given GL context and this surface.
 */
using System;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.OpenGL;
using Avalonia.OpenGL.Surfaces;
using Avalonia.Platform;
using JetBrains.Annotations;
using JetBrains.AvaloniaExternal.Host.Extensions;
using JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface
{
  /// <summary>
  /// Represents <see cref="RemoteWindowSurface"/> with integrated GPU framebuffer.
  /// </summary>
  public class GlRemoteWindowSurface : RemoteWindowSurface, IGlPlatformSurface
  {
    public GlRemoteWindowSurface(
      Guid windowId,
      [NotNull] ExternalAppServerModel serverModel,
      [NotNull] IScheduler serverScheduler,
      [NotNull] FrameBufferStorage framebufferStorage,
      Lifetime windowLifetime)
      : base(
        windowId,
        serverModel,
        serverScheduler,
        framebufferStorage,
        windowLifetime)
    {
    }

    /// <summary>
    /// Each call builds a new target, and the surface does not cache it.
    /// </summary>
    public IGlPlatformSurfaceRenderTarget CreateGlRenderTarget(IGlContext context) =>
      new OffscreenGlRenderTarget(context, this);
  }
}
