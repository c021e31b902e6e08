// Stand-in for the platform's OS detection helper.
using System.Runtime.InteropServices;
using JetBrains.HabitatDetector;

namespace JetBrains.Util
{
  public static class PlatformUtil
  {
    public static bool IsRunningUnderWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

    public static JetPlatform RuntimePlatform =>
      IsRunningUnderWindows ? JetPlatform.Windows : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? JetPlatform.MacOsX : JetPlatform.Linux;

    public static bool IsRunningOnCore => !RuntimeInformation.FrameworkDescription.StartsWith(".NET Framework");
  }
}
