// Stands in for the profiler engine's description of an installed Windows Store package.
namespace JetBrains.Profiler.Host;

public class PackageInfo
{
  public string FullName { get; set; }
  public PackageApplicationInfo[] Applications { get; set; } = new PackageApplicationInfo[0];
}
