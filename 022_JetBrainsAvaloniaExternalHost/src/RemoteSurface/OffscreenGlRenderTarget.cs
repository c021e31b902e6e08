/*
 * Renders Avalonia frames into an offscreen OpenGL framebuffer whose color texture is sized from
 * the RemoteWindowSurface's current Resolution. BeginDraw makes the GL context current. When the
 * resolution check asks for it, BeginDraw first has the surface resize its shared framebuffer,
 * then rebuilds the GL framebuffer and texture through CreateFbo and CreateTexture. It binds that
 * framebuffer and hands the context-restore handle to a RenderingSession. Disposing the session
 * finishes GL work, tells the surface about the new frame and restores the previous context.
 */
using System;
using Avalonia;
using Avalonia.OpenGL;
using Avalonia.OpenGL.Surfaces;
using JetBrains.Annotations;
using JetBrains.AvaloniaExternal.Host.Extensions;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface;

// Offscreen render target that allows resizing the drawing texture to the actual output size (i.e.
// if projector is limited to 1920x1080 we do not need to render at 4K)
public sealed class OffscreenGlRenderTarget(
  [NotNull] IGlContext egl,
  [NotNull] RemoteWindowSurface server
) : IGlPlatformSurfaceRenderTarget
{
  private readonly ILogger myLogger = Logger.GetLogger("OffscreenGlRenderTarget");
  /// <summary>
  /// Both dependencies are required, so a null fails at construction instead of at the first draw.
  /// </summary>
  [NotNull] private readonly IGlContext myEgl = egl ?? throw new ArgumentNullException(nameof(egl));
  [NotNull] private readonly RemoteWindowSurface myServer = server ?? throw new ArgumentNullException(nameof(server));

  private GlInterface Gl => myEgl.GlInterface;

  /// <summary>
  /// Last resolution drawn; it starts at the same 1x1, scale 1.0 value the surface begins with.
  /// </summary>
  private Resolution myResolution = new(1, 1, 1, 1, 1.0);
  /// <summary>
  /// GL object names, where 0 means none has been created yet; this is why the Create methods
  /// delete only when the value is nonzero.
  /// </summary>
  private int myColorBufferTexId = 0;
  private int myFbo = 0;
  /// <summary>
  /// Internal texture format: on Windows it equals the pixel format passed to TexImage2D, elsewhere
  /// it is GL_RGBA8.
  /// </summary>
  private readonly int myInternalFormat = PlatformUtil.IsRunningUnderWindows ? 0x80E1 : GlConsts.GL_RGBA8;

  private unsafe void CreateTexture(int width, int height)
  {
    // The id is copied to a local because the GL calls take its address, and a field of a class
    // instance cannot be addressed without pinning.
    var colorBufferTexId = myColorBufferTexId;
    if (colorBufferTexId != 0) Gl.DeleteTextures(1, &colorBufferTexId);

    Gl.GenTextures(1, &colorBufferTexId);
    myColorBufferTexId = colorBufferTexId;
    Gl.BindTexture(GlConsts.GL_TEXTURE_2D, colorBufferTexId);
    Gl.TexParameteri(GlConsts.GL_TEXTURE_2D, GlConsts.GL_TEXTURE_MIN_FILTER, GlConsts.GL_LINEAR);
    Gl.TexParameteri(GlConsts.GL_TEXTURE_2D, GlConsts.GL_TEXTURE_MAG_FILTER, GlConsts.GL_LINEAR);
    // Limiting the texture to mip level 0 means only the single level allocated below is ever
    // used.
    Gl.TexParameteri(GlConsts.GL_TEXTURE_2D, GlConstsExt.GL_TEXTURE_BASE_LEVEL, 0);
    Gl.TexParameteri(GlConsts.GL_TEXTURE_2D, GlConstsExt.GL_TEXTURE_MAX_LEVEL, 0);

    // A zero data pointer allocates uninitialised width x height storage without uploading pixels;
    // the texture stays bound for the attachment step in CreateFbo.
    Gl.TexImage2D(GlConsts.GL_TEXTURE_2D, 0, myInternalFormat, width, height, 0, 0x80E1, GlConsts.GL_UNSIGNED_BYTE, IntPtr.Zero);
  }

  private unsafe void CreateFbo(int width, int height)
  {
    var fbo = myFbo;
    if (fbo != 0) Gl.DeleteFramebuffers(1, &fbo);
    Gl.GenFramebuffers(1, &fbo);
    myFbo = fbo;
    Gl.BindFramebuffer(GlConsts.GL_FRAMEBUFFER, fbo);

    // The texture is created while the new framebuffer is bound, then attached as color attachment
    // 0.
    CreateTexture(width, height);

    Gl.FramebufferTexture2D(GlConsts.GL_FRAMEBUFFER, GlConsts.GL_COLOR_ATTACHMENT0, GlConsts.GL_TEXTURE_2D, myColorBufferTexId, 0);
    var status = Gl.CheckFramebufferStatus(GlConsts.GL_FRAMEBUFFER);
    // An incomplete framebuffer aborts with the GL status in the message; BeginDraw logs it and
    // rethrows.
    if (status != GlConsts.GL_FRAMEBUFFER_COMPLETE) throw new InvalidOperationException($"FBO initialization failed. GL status: {status}");

    // Unbinding leaves no texture or framebuffer bound, so BeginDraw binds myFbo explicitly for
    // every frame.
    Gl.BindTexture(GlConsts.GL_TEXTURE_2D, 0);
    Gl.BindFramebuffer(GlConsts.GL_FRAMEBUFFER, 0);
  }

  public IGlPlatformSurfaceRenderingSession BeginDraw()
  {
    // The returned handle restores the previously current context; on success the RenderingSession
    // owns it, otherwise the finally block disposes it here.
    var ctxRestore = myEgl.MakeCurrent();
    var success = false;
    try
    {
      var newResolution = myServer.Resolution;

      var scale = newResolution.ScaleFactor;
      // Render size is the logical screen size scaled by ScaleFactor, while the GL texture is
      // sized from FramebufferWidth and FramebufferHeight.
      var renderSize = new PixelSize(newResolution.ScreenWidth, newResolution.ScreenHeight).Mul(scale);

      // GL objects are recreated only when IsLessThan reports the stored resolution as smaller;
      // otherwise the existing framebuffer is reused, though myResolution is still replaced.
      if (myResolution.IsLessThan(newResolution))
      {
        // The surface resizes its shared framebuffer storage and informs the server before the GL
        // framebuffer is rebuilt at the same framebuffer size.
        myServer.ResizeFramebuffer(renderSize.Width, renderSize.Height, newResolution.FramebufferWidth, newResolution.FramebufferHeight);
        CreateFbo(newResolution.FramebufferWidth, newResolution.FramebufferHeight);
      }

      myResolution = newResolution;

      Gl.BindFramebuffer(GlConsts.GL_FRAMEBUFFER, myFbo);
      // Each frame starts from a cleared color buffer.
      Gl.Clear(GlConsts.GL_COLOR_BUFFER_BIT);
      success = true;
      var frameSize = new PixelSize(newResolution.FramebufferWidth, newResolution.FramebufferHeight);
      return new RenderingSession(myEgl, renderSize, ctxRestore, scale, myServer, frameSize, myLogger);
    }
    catch (Exception e)
    {
      myLogger.LogException(e);
      throw;
    }
    finally
    {
      if (!success) ctxRestore.Dispose();
    }
  }

  /// <summary>
  /// Per-frame session that reports the scaled render size and scale to Avalonia, and on Dispose
  /// publishes the frame and releases the context.
  /// </summary>
  private sealed class RenderingSession : IGlPlatformSurfaceRenderingSession
  {
    private readonly ILogger myLogger;
    private readonly IGlContext myCtx;
    private readonly IDisposable myRestoreCtx;
    private readonly PixelSize myRenderSize;
    private readonly double myScaling;
    private readonly RemoteWindowSurface myServer;
    private readonly PixelSize myFrameSize;

    public RenderingSession(
      IGlContext ctx,
      PixelSize renderSize,
      IDisposable restoreCtx,
      double scaling,
      RemoteWindowSurface server,
      PixelSize frameSize,
      ILogger logger)
    {
      myLogger = logger;
      myCtx = ctx;
      myRenderSize = renderSize;
      myRestoreCtx = restoreCtx;
      myScaling = scaling;
      myServer = server;
      myFrameSize = frameSize;
    }

    public IGlContext Context => myCtx;
    public PixelSize Size => myRenderSize;
    public double Scaling => myScaling;
    /// <summary>
    /// Content drawn into the offscreen framebuffer is reported as vertically flipped.
    /// </summary>
    public bool IsYFlipped => true;

    public void Dispose()
    {
      try
      {
        var glTarget = myCtx.GlInterface;

        // The viewport is reset to 1x1 and framebuffer 0 is bound before the completeness check;
        // only a complete status leads to a new-frame notification.
        glTarget.Viewport(0, 0, 1, 1);

        glTarget.BindFramebuffer(GlConsts.GL_FRAMEBUFFER, 0);
        var isOk = glTarget.CheckFramebufferStatus(GlConsts.GL_FRAMEBUFFER) == GlConsts.GL_FRAMEBUFFER_COMPLETE;
        // Finish blocks until all queued GL commands have executed, so the frame is complete
        // before the surface is told about it.
        glTarget.Finish();
        glTarget.Flush();

        // We surely do not need a lock here, because Dispose is called from the Avalonia Render Thread
        // and window resize happens in the same thread
        if (isOk)
        {
          var windowSurface = myServer.GetSurfaceHandle();
          myServer.NotifyAboutNewFrame(myRenderSize, myFrameSize, windowSurface.GetHandle());
        }
      }
      catch (Exception e)
      {
        // Failures are logged and swallowed so the context is still restored in finally.
        myLogger.LogException(e);
      }
      finally
      {
        myRestoreCtx.Dispose();
      }
    }
  }

  private static class GlConstsExt
  {
    /// <summary>
    /// Texture parameter ids used by CreateTexture that GlConsts does not provide.
    /// </summary>
    public const int GL_TEXTURE_BASE_LEVEL = 0x813C;
    public const int GL_TEXTURE_MAX_LEVEL = 0x813D;
  }

  public void Dispose()
  {
  }
}
