using System;
using Avalonia;
using Avalonia.Platform;
using Avalonia.Controls.Platform.Surfaces;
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
  /// Represents <see cref="RemoteWindowSurface"/> with integrate CPU side framebuffer.
  /// </summary>
  public class FramebufferRemoteWindowSurface : RemoteWindowSurface, IFramebufferPlatformSurface
  {
    private readonly ILogger _logger;
    /// <summary>
    /// Starts at all ones so the first real resolution is compared against a minimal one.
    /// </summary>
    private Resolution _previousResolution = new Resolution(1, 1, 1, 1, 1);

    public FramebufferRemoteWindowSurface(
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
      _logger = Logger.GetLogger(nameof(FramebufferRemoteWindowSurface));
    }

    /// <summary>
    /// One static 4-byte pixel, shared by all surfaces, backs the 1×1 placeholder frame returned once the
    /// session has ended.
    /// </summary>
    private static readonly IntPtr _emptyFrameAddr = System.Runtime.InteropServices.Marshal.AllocHGlobal(4);
    private static readonly PixelSize _emptyFrameSize = new PixelSize(1, 1);

    private ILockedFramebuffer LockInternal()
    {
      var resolution = Resolution;
      var scaleFactor = resolution.ScaleFactor;
      var baseFrameSize = new PixelSize(resolution.ScreenWidth, resolution.ScreenHeight);
      // The buffer is sized in scaled pixels.
      var scaledSize = baseFrameSize.Mul(scaleFactor);

      if (_previousResolution.IsLessThan(resolution))
      {
        // The surface has been zoomed.
        // Early allocate bigger framebuffer and ignore current client input.
        ResizeFramebuffer(scaledSize.Width, scaledSize.Height,
          resolution.FramebufferWidth, resolution.FramebufferHeight);
      }

      _previousResolution = resolution;

      var frame = GetSurfaceHandle();
      if (frame == null)
      {
        // Session has been finished.
        return new LockedFramebuffer(_emptyFrameAddr, _emptyFrameSize, 4, Vector.One, PixelFormat.Bgra8888, null);
      }

      // The handle is read on every lock, because the frame can move between frames.
      var addr = frame.GetHandle();
      // DPI is 96 times the scale factor, e.g. 1.5 gives 144.
      var currentDpi = scaleFactor * 96;

      // The memory pointer can change every frame on MacOS because we're resizing the framebuffer.
      return new LockedFramebuffer(addr, scaledSize, 4 * scaledSize.Width,
        new Vector(currentDpi, currentDpi), PixelFormat.Bgra8888, () =>
        {
          // Runs when the framebuffer is unlocked; the frame is released even if the notification
          // throws.
          try
          {
            NotifyAboutNewFrame(scaledSize, new PixelSize(resolution.FramebufferWidth, resolution.FramebufferHeight), addr);
          }
          finally
          {
            frame.Release();
          }
        });
    }

    public ILockedFramebuffer Lock()
    {
      try
      {
        return LockInternal();
      }
      catch (Exception ex)
      {
        _logger.LogException(ex);
        // Logged here, then rethrown unchanged to the renderer.
        throw;
      }
    }

    public IFramebufferRenderTarget CreateFramebufferRenderTarget()
      => new FuncFramebufferRenderTarget(Lock);
  }
}
