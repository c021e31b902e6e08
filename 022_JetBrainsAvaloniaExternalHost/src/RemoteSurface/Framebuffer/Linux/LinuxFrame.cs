/*
 * Owns one POSIX shared-memory frame on Linux: its mapped address, its size and its generated
 * name. Deletion returns the name number for reuse, unmaps the memory and unlinks the
 * shared-memory object; the finalizer does the same if Delete is never called, and Delete
 * suppresses it so the cleanup runs once.
 */
using System;
using JetBrains.Annotations;
using JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.Linux.Native;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.Linux
{
  internal sealed class LinuxFrame : IFrame
  {
    private readonly LinuxFrameFactory _frameFactory;
    private readonly string _windowTitle;
    private readonly IntPtr _shmPtr;
    private readonly long _frameSize;
    private readonly FrameName _frameName;

    public LinuxFrame([NotNull] LinuxFrameFactory frameFactory, [NotNull] string windowTitle,
                          IntPtr shmPtr, long frameSize, FrameName frameName)
    {
      if (string.IsNullOrWhiteSpace(windowTitle))
      {
        throw new ArgumentNullException(nameof(windowTitle));
      }
      
      if(frameSize <= 0)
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
    /// The old mapping is removed first and a new one is made under a freshly generated name, so
    /// callers must use the returned frame.
    /// </summary>
    public IFrame Resize(long frameSize)
    {
      Delete();
      return _frameFactory.CreateFrame(_windowTitle, frameSize);
    }
    
    private void DeleteInternal()
    {
      _frameName.Release();
      LibRt.MUnmap(_shmPtr, _frameSize);
      LibRt.ShmUnlink(_frameName.Name);
    }
    
    public void Delete()
    {
      DeleteInternal();
      GC.SuppressFinalize(this);
    }

    ~LinuxFrame()
    {
      DeleteInternal();
    }
  }
}
