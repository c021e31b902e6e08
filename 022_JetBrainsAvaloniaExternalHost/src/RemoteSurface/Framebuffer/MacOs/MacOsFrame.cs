/*
 * Owns one POSIX shared-memory frame on macOS, holding its mapped address, size and generated
 * name. Delete and the finalizer both return the name number, unmap the memory and unlink the
 * object, and Delete suppresses finalization so that work is done once. Resize deletes this frame
 * and returns a new one from the factory under a new name.
 */
using System;
using JetBrains.Annotations;
using JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.MacOs.Native;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.MacOs
{
  internal sealed class MacOsFrame : IFrame
  {
    private readonly MacOsFrameFactory _frameFactory;
    private readonly string _windowTitle;
    private readonly IntPtr _shmPtr;
    private readonly long _frameSize;
    private readonly FrameName _frameName;

    public MacOsFrame([NotNull] MacOsFrameFactory frameFactory, [NotNull] string windowTitle, IntPtr shmPtr,
      long frameSize, FrameName frameName)
    {
      if (string.IsNullOrWhiteSpace(windowTitle))
      {
        throw new ArgumentNullException(nameof(windowTitle));
      }

      if (frameSize <= 0)
      {
        throw new ArgumentOutOfRangeException(nameof(frameSize), "frameSize parameter should be a positive number");
      }
      _frameFactory = frameFactory ?? throw new ArgumentNullException(nameof(frameFactory));
      _windowTitle = windowTitle;
      _shmPtr = shmPtr;
      _frameSize = frameSize;
      _frameName = frameName;
    }

    public IntPtr GetHandle()
    {
      return _shmPtr;
    }

    public string GetLocation()
    {
      return _frameName.Name;
    }

    /// <summary>
    /// After this call the current object no longer maps any memory; only the returned frame is
    /// valid.
    /// </summary>
    public IFrame Resize(long frameSize)
    {
      Delete();
      return _frameFactory.CreateFrame(_windowTitle, frameSize);
    }
    
    private void DeleteInternal()
    {
      _frameName.Release();
      CLib.MUnmap(_shmPtr, _frameSize);
      CLib.ShmUnlink(_frameName.Name);
    }
    
    public void Delete()
    {
      DeleteInternal();
      GC.SuppressFinalize(this);
    }

    ~MacOsFrame()
    {
      DeleteInternal();
    }
  }
}
