/*
 * Creates macOS frames the same way as on Linux: shm_open with create and read-write flags,
 * ftruncate to the frame size, then a shared writable mmap. The name generator is capped at 31
 * characters, so names are cut before the app name or window title appears.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.MacOs.Native;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.MacOs
{
  internal sealed class MacOsFrameFactory : IFrameFactory
  {
    private const int MaxFrameMapNameLength = 31;
    private const int InvalidHandle = -1;
    private const int OpenReadWrite = 0x2;
    /// <summary>
    /// On macOS O_CREAT is 0x200, unlike 0x40 on Linux; the other flags have the same values on
    /// both.
    /// </summary>
    private const int OpenCreate = 0x200;
    private const int OwnerReadWriteMode = 384; // 0600
    private const int ProtectionWrite = 0x2;
    private const int MapShared = 0x1;
    private static readonly IntPtr InvalidPointer = new IntPtr(InvalidHandle);
    private readonly ILogger _logger;
    private readonly UniqueFrameNameGenerator _nameGenerator;
    
    public MacOsFrameFactory(string appName)
    {
      _logger = Logger.GetLogger<MacOsFrameFactory>();
      _nameGenerator = new UniqueFrameNameGenerator(MaxFrameMapNameLength, appName);
    }
    
    public IFrame CreateFrame(string windowTitle, long frameSize)
    {
      var frameName = _nameGenerator.Generate(windowTitle);
      var fd = CLib.ShmOpen(frameName.Name, OpenCreate | OpenReadWrite, OwnerReadWriteMode);
      if (fd == InvalidHandle)
      {
        GenerateError();
      }
      CLib.FTruncate(fd, frameSize);
      var mapped = CLib.MMap(IntPtr.Zero, frameSize, ProtectionWrite, MapShared, fd, 0);
      // The mapping stays valid after the descriptor is closed.
      CLib.Close(fd);
      // The mapping does not depend on the descriptor, so the result is checked after the
      // descriptor is closed.
      if (mapped == InvalidPointer)
      {
        GenerateError();
      }
      return new MacOsFrame(this, windowTitle, mapped, frameSize, frameName);
    }
    
    /// <summary>
    /// Turns the last native error code into text with strerror, logs both and throws, so
    /// CreateFrame never returns after a failure.
    /// </summary>
    private void GenerateError()
    {
      var nativeError = Marshal.GetLastWin32Error();
      var nativeErrorMessage = Marshal.PtrToStringAnsi(CLib.StrError(nativeError));
      _logger.Error($"Cannot create shared mapped frame object. Native Error Code: {nativeError}." + Environment.NewLine +
                    $"Error message: {nativeErrorMessage}");
      throw new NativeFrameMappingException(nativeErrorMessage);
    }
  }
}
