// Stands in for the platform's runtime identifier: operating system and processor architecture.
using System.Runtime.InteropServices;
using JetBrains.HabitatDetector;

namespace JetBrains.Util
{
  public sealed class JetRuntimeId : System.IComparable<JetRuntimeId>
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

    /// <summary>The runtime this process runs on (its own architecture).</summary>
    public static JetRuntimeId ProcessRuntimeId { get; } = new JetRuntimeId(OSRuntimeId.Platform, RuntimeInformation.ProcessArchitecture);

    public static JetRuntimeId LinuxGlibcArm64 { get; } = new JetRuntimeId(JetPlatform.Linux, Architecture.Arm64);
    public static JetRuntimeId LinuxGlibcX64 { get; } = new JetRuntimeId(JetPlatform.Linux, Architecture.X64);
    public static JetRuntimeId MacOsArm64 { get; } = new JetRuntimeId(JetPlatform.MacOsX, Architecture.Arm64);
    public static JetRuntimeId MacOsX64 { get; } = new JetRuntimeId(JetPlatform.MacOsX, Architecture.X64);
    public static JetRuntimeId WindowsArm64 { get; } = new JetRuntimeId(JetPlatform.Windows, Architecture.Arm64);
    public static JetRuntimeId WindowsX64 { get; } = new JetRuntimeId(JetPlatform.Windows, Architecture.X64);

    public override bool Equals(object? obj) => obj is JetRuntimeId other && other.Platform == Platform && other.Architecture == Architecture;

    public override int GetHashCode() => ((int)Platform * 397) ^ (int)Architecture;

    public static bool operator ==(JetRuntimeId? left, JetRuntimeId? right) => Equals(left, right);

    public static bool operator !=(JetRuntimeId? left, JetRuntimeId? right) => !Equals(left, right);

    public int CompareTo(JetRuntimeId? other) => other == null ? 1 : string.CompareOrdinal(ToString(), other.ToString());

    public override string ToString() => $"{Platform}{Architecture}";
  }
}
