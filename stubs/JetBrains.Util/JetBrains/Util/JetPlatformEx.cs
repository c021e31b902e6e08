// Stands in for the platform's per-OS file naming helpers.
using JetBrains.HabitatDetector;

namespace JetBrains.Util
{
  public static class JetPlatformEx
  {
    public static string MakeExecutableName(this JetPlatform platform, string name) =>
      platform == JetPlatform.Windows ? name + ".exe" : name;
  }
}
