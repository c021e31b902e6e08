/*
 * Chooses the clipboard implementation for the current runtime platform: Windows gets a clipboard
 * that goes through the window management model, while Linux and macOS reuse whatever clipboard
 * service the Avalonia locator already holds.
 */
using System;
using Avalonia;
using Avalonia.Input.Platform;
using JetBrains.Annotations;
using JetBrains.HabitatDetector;
using JetBrains.Util;

namespace JetBrains.AvaloniaExternal.Host
{
  public static class ClipboardFactory
  {
    [NotNull]
    public static IClipboard Create([NotNull] Rider.Model.WindowManagementModel model)
    {
      if (model == null) throw new ArgumentNullException(nameof(model));
      
      // Any platform other than these three throws ArgumentOutOfRangeException, with the platform
      // name as the message.
      switch (PlatformUtil.RuntimePlatform)
      {
        case JetPlatform.Windows:
          return new OffscreenClipboard(model);
        case JetPlatform.Linux:
        case JetPlatform.MacOsX:
          return AvaloniaLocator.CurrentMutable.GetService<IClipboard>();
        default:
          throw new ArgumentOutOfRangeException(PlatformUtil.RuntimePlatform.ToString());
      }
    }
  }
}
