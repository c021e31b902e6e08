/*
 * Creates Windows frames as new named memory-mapped files backed by system memory rather than a
 * disk file, with a GUID in each name so every frame gets a distinct one.
 */
using System;
using System.IO.MemoryMappedFiles;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.Windows
{
  internal sealed class WindowsFrameFactory : IFrameFactory
  {
    public IFrame CreateFrame(string windowTitle, long frameSize)
    {
      if (string.IsNullOrWhiteSpace(windowTitle))
      {
        throw new ArgumentNullException(nameof(windowTitle));
      }
      var frameName = $"FrameBuffer_Window_{windowTitle}_{Guid.NewGuid()}";
      var mappedFrame =
        MemoryMappedFile.CreateNew(frameName, frameSize, MemoryMappedFileAccess.ReadWrite);
      return new WindowsFrame(this, windowTitle, frameName, mappedFrame);
    }
  }
}
