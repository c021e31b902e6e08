/*
 * Wraps one frame and postpones its deletion while a consumer holds its handle: GetHandle marks
 * the frame in use, Delete only records the request in that case, and Release performs any pending
 * deletion and clears the mark.
 */
using System;
using JetBrains.Annotations;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer
{
  public class FrameSession : IFrameSession
  {
    private readonly object _lockObj = new object();
    private IFrame _underlyingFrame;
    private bool _isInUse;
    private bool _frameShouldBeDeleted;

    public FrameSession([NotNull] IFrame underlyingFrame)
    {
      _underlyingFrame = underlyingFrame ?? throw new ArgumentNullException(nameof(underlyingFrame));
    }

    public IntPtr GetHandle()
    {
      lock (_lockObj)
      {
        _isInUse = true;
        return _underlyingFrame.GetHandle();
      }
    }

    public string GetLocation()
    {
      return _underlyingFrame.GetLocation();
    }

    /// <summary>
    /// Replaces the wrapped frame with the one the old frame returns, so later GetHandle and
    /// GetLocation calls see the new mapping.
    /// </summary>
    public void Resize(long frameSize)
    {
      _underlyingFrame = _underlyingFrame.Resize(frameSize);
    }

    public void Delete()
    {
      lock (_lockObj)
      {
        if (_isInUse)
        {
          _frameShouldBeDeleted = true;
          return;
        }
        _underlyingFrame.Delete();
      }
    }

    public void Release()
    {
      lock (_lockObj)
      {
        if (_frameShouldBeDeleted)
        {
          _underlyingFrame.Delete();
        }
        _isInUse = false;
      }
    }
  }
}
