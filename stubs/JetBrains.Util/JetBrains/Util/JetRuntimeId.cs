// Stands in for the platform's runtime identifier: operating system and processor architecture.
using System.Runtime.InteropServices;
using JetBrains.HabitatDetector;

namespace JetBrains.Util
{
  public sealed class JetRuntimeId
  {
    public JetRuntimeId(JetPlatform platform, Architecture architecture)
    {
      Platform = platform;
      Architecture = architecture;
    }

    public JetPlatform Platform { get; }

    public Architecture Architecture { get; }

    /// <summary>The system this process runs on.</summary>
    public static JetRuntimeId OSRuntimeId { get; } = new JetRuntimeId(
      RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? JetPlatform.Windows :
      RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? JetPlatform.MacOsX : JetPlatform.Linux,
      RuntimeInformation.OSArchitecture);
  }
}
