/*
 * Wraps one file-backed memory-mapped frame, keeping the mapping and its view stream open and
 * exposing the raw address of the view as the handle. Resizing and deletion both unmap first;
 * resizing then asks the owning factory for a new frame under the same window title, so callers
 * must switch to the returned object and stop using this one.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.CrossPlatform
{
  internal sealed class CrossPlatformFrame : IFrame
  {
    private readonly ILogger _logger;
    private readonly CrossPlatformFrameFactory _frameFactory;
    private readonly string _windowTitle;
    private readonly string _frameName;
    private readonly MemoryMappedFile _frameMmf;
    private readonly MemoryMappedViewStream _viewStream;
    private IntPtr _handle;

    public CrossPlatformFrame([NotNull] CrossPlatformFrameFactory frameFactory, [NotNull] string windowTitle,
      [NotNull] string frameName, [NotNull] MemoryMappedFile frameMmf, [NotNull] MemoryMappedViewStream viewStream)
    {
      if (string.IsNullOrWhiteSpace(windowTitle))
      {
        throw new ArgumentNullException(nameof(windowTitle));
      }

      if (string.IsNullOrWhiteSpace(frameName))
      {
        throw new ArgumentNullException(nameof(frameName));
      }
      _logger = Logger.GetLogger("CrossPlatformFrame");
      _frameFactory = frameFactory ?? throw new ArgumentNullException(nameof(frameFactory));
      _windowTitle = windowTitle;
      _frameName = frameName;
      _frameMmf = frameMmf ?? throw new ArgumentNullException(nameof(frameMmf));
      _viewStream = viewStream ?? throw new ArgumentNullException(nameof(viewStream));
      // The raw address is captured once here and stays meaningful only until Unmap disposes the
      // view.
      _handle = viewStream.SafeMemoryMappedViewHandle.DangerousGetHandle();
    }
    
    public IntPtr GetHandle()
    {
      return _handle;
    }

    public string GetLocation()
    {
      return _frameName;
    }

    /// <summary>
    /// The existing file is not grown; this mapping is closed and a new file with a new unique name
    /// is created.
    /// </summary>
    public IFrame Resize(long frameSize)
    {
      Unmap();
      return _frameFactory.CreateFrame(_windowTitle, frameSize);
    }

    public void Delete()
    {
      Unmap();
      // Try to delete in case of the host code was closed unexpectedly / was not able to release the framebuffer gracefully.
      // In other cases - the framebuffer should be closed by avalonia.
      try
      {
        File.Delete(GetLocation());
      }
      catch (Exception ex)
      {
        _logger.LogException(ex);
      }
    }
    
    /// <summary>
    /// The view is disposed before the mapping that backs it.
    /// </summary>
    private void Unmap()
    {
      _viewStream.Dispose();
      _frameMmf.Dispose();
    }
  }
}
