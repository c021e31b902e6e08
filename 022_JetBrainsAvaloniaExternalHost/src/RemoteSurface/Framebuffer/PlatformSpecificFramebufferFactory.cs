/*
 * Picks the frame factory for the running platform: named memory-mapped files on Windows, POSIX
 * shared memory on Linux and macOS, and temporary-file mappings anywhere else. The app name goes
 * only to the Linux and macOS factories, which build shared-memory names from it.
 */
using JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.CrossPlatform;
using JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.Linux;
using JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.MacOs;
using JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer.Windows;
using JetBrains.HabitatDetector;
using JetBrains.Util;

namespace JetBrains.AvaloniaExternal.Host.RemoteSurface.Framebuffer
{
  public static class PlatformSpecificFramebufferFactory
  {
    public static IFrameFactory Create(string appName)
    {
      switch (PlatformUtil.RuntimePlatform)
      {
        case JetPlatform.Windows:
          return new WindowsFrameFactory();
        case JetPlatform.Linux:
          return new LinuxFrameFactory(appName);
        case JetPlatform.MacOsX:
          return new MacOsFrameFactory(appName);
        default:
          return new CrossPlatformFrameFactory();
      }
    }
  }
}
