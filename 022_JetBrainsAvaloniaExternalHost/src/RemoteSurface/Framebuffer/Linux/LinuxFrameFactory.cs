/*
 * Creates Linux frames by opening a named shared-memory object, sizing it with ftruncate and
 * mapping it shared and writable into this process. Names come from a generator capped at 254
 * characters, and a failure of shm_open or mmap is logged with the system error text and thrown as
 * NativeFrameMappingException.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.Linux.Native;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.Linux
{
  // Page: https://man7.org/linux/man-pages/man7/shm_overview.7.html
  // More abount maps flags: https://linux.die.net/man/2/mmap
  public class LinuxFrameFactory : IFrameFactory
  {
    // NAME_MAX = 255
    // https://stackoverflow.com/questions/2197166/what-are-the-file-path-name-length-limits-in-linux-tmpfs
    // https://askubuntu.com/questions/576285/what-is-the-maximum-length-of-a-file-name-in-a-linux-system
    private const int MaxFrameMapNameLength = 254; 
    private const int InvalidHandle = -1;
    /// <summary>
    /// These follow Linux values: O_RDWR is 0x2, O_CREAT is 0x40, mode 384 is octal 0600 for owner
    /// read and write, PROT_WRITE is 0x2 and MAP_SHARED is 0x1.
    /// </summary>
    private const int OpenReadWrite = 0x2;
    private const int OpenCreate = 0x40;
    private const int OwnerReadWriteMode = 384; // 0600
    private const int ProtectionWrite = 0x2;
    private const int MapShared = 0x1;
    /// <summary>
    /// mmap reports failure as address -1, which is compared against this pointer.
    /// </summary>
    private static readonly IntPtr InvalidPointer = new IntPtr(InvalidHandle);
    
    private readonly ILogger _logger;
    private readonly UniqueFrameNameGenerator _nameGenerator;
    
    public LinuxFrameFactory(string appName)
    {
      _logger = Logger.GetLogger<LinuxFrameFactory>();
      _nameGenerator = new UniqueFrameNameGenerator(MaxFrameMapNameLength, appName);
    }
    
    public IFrame CreateFrame(string windowTitle, long frameSize)
    {
      var frameName = _nameGenerator.Generate(windowTitle);
      // The file descriptor is closed once mmap has run. The mapping itself stays valid after the
      // descriptor is closed.
      var fd = LibRt.ShmOpen(frameName.Name, OpenReadWrite | OpenCreate, OwnerReadWriteMode);
      if (fd == InvalidHandle)
      {
        GenerateError();
      }
      LibRt.FTruncate(fd, frameSize);
      var mapped = LibRt.MMap(IntPtr.Zero, frameSize, ProtectionWrite, MapShared,
        fd, 0);
      if (mapped == InvalidPointer)
      {
        GenerateError();
      }
      LibRt.Close(fd);
      return new LinuxFrame(this, windowTitle, mapped, frameSize, frameName);
    }
    
    /// <summary>
    /// Reads the last native error code, turns it into text with strerror, logs both and always
    /// ends by throwing, so CreateFrame never continues past a failed call.
    /// </summary>
    private void GenerateError()
    {
      var nativeError = Marshal.GetLastWin32Error();
      var nativeErrorMessage = Marshal.PtrToStringAnsi(LibRt.StrError(nativeError));
      _logger.Error($"Cannot create shared mapped frame object. Native Error Code: {nativeError}." + Environment.NewLine +
                    $"Error message: {nativeErrorMessage}");
      throw new NativeFrameMappingException(nativeErrorMessage);
    }
  }
}
