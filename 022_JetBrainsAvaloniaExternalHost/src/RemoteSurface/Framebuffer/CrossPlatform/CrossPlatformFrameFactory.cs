/*
 * Creates file-backed frames for platforms without a native shared-memory path: each frame is a
 * new file in a temporary folder, sized to the frame and mapped read-write.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using JetBrains.Util;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.CrossPlatform
{
  internal sealed class CrossPlatformFrameFactory : IFrameFactory
  {
    private const string FrameTempFolder = "ExternalAvaloniaApp";
    
    public IFrame CreateFrame(string windowTitle, long frameSize)
    {
      if (string.IsNullOrWhiteSpace(windowTitle))
      {
        throw new ArgumentNullException(nameof(windowTitle));
      }
      // The GUID keeps names distinct when the same window asks for several frames.
      var frameName = $"FrameBuffer_Window_{windowTitle}_{Guid.NewGuid()}";
      var directory = FileSystemDefinition.CreateTemporaryDirectory(CompanySpecificFolderLocations.TempFolder, FrameTempFolder).FullPath;
      Directory.CreateDirectory(directory);
      // FileShare.ReadWrite lets another process open the same file while this handle holds it.
      var file = new FileStream(Path.Combine(directory, frameName), FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
      file.SetLength(frameSize);
      // A null map name makes the mapping unnamed, and false for leaveOpen means disposing the
      // mapping also closes the file stream.
      var mappedFrame =
        MemoryMappedFile.CreateFromFile(file, null, frameSize, MemoryMappedFileAccess.ReadWrite,
          HandleInheritability.None, false);
      var viewStream = mappedFrame.CreateViewStream();
      return new CrossPlatformFrame(this, windowTitle, frameName, mappedFrame, viewStream);
    }
  }
}
