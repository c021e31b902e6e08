// Stand-in for the platform's OS detection helper.
using System.Runtime.InteropServices;

namespace JetBrains.Util
{
  public static class PlatformUtil
  {
    public static bool IsRunningUnderWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
  }
}
