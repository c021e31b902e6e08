/*
 * Wraps a named Windows memory-mapped frame: the constructor opens a view over the whole mapping
 * and keeps the view's raw address as the handle. GetLocation returns the mapping name, by which
 * another process can open the same memory. Resize disposes this mapping and view and returns a
 * new frame from the factory, so the old handle must not be used afterwards.
 */
using System;
using System.IO.MemoryMappedFiles;
using JetBrains.Annotations;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.Windows
{
  /// <summary>
  /// Uses windows shared memory
  /// https://learn.microsoft.com/en-us/dotnet/standard/io/memory-mapped-files.
  /// </summary>
  internal sealed class WindowsFrame : IFrame
  {
    private IntPtr _handle;
    private readonly WindowsFrameFactory _frameFactory;
    private readonly string _windowTitle;
    private readonly string _frameName;
    private readonly MemoryMappedFile _mappedFrame;
    private readonly MemoryMappedViewStream _viewStream;

    public WindowsFrame([NotNull] WindowsFrameFactory frameFactory, [NotNull] string windowTitle,
      [NotNull] string frameName, [NotNull] MemoryMappedFile mappedFrame)
    {
      if (string.IsNullOrWhiteSpace(windowTitle))
      {
        throw new ArgumentNullException(nameof(windowTitle));
      }

      if (string.IsNullOrWhiteSpace(frameName))
      {
        throw new ArgumentNullException(nameof(frameName));
      }
      _frameFactory = frameFactory ?? throw new ArgumentNullException(nameof(frameFactory));
      _windowTitle = windowTitle;
      _frameName = frameName;
      _mappedFrame = mappedFrame ?? throw new ArgumentNullException(nameof(mappedFrame));
      _viewStream = mappedFrame.CreateViewStream();
      _handle = _viewStream.SafeMemoryMappedViewHandle.DangerousGetHandle();
    }

    public IntPtr GetHandle()
    {
      return _handle;
    }

    public string GetLocation()
    {
      return _frameName;
    }
    
    public IFrame Resize(long frameSize)
    {
      Delete();
      return _frameFactory.CreateFrame(_windowTitle, frameSize);
    }

    /// <summary>
    /// Disposes the mapping and the view; no disk file is involved, so there is nothing else to
    /// delete.
    /// </summary>
    public void Delete()
    {
      _mappedFrame.Dispose();
      _viewStream.Dispose();
    }
  }
}
