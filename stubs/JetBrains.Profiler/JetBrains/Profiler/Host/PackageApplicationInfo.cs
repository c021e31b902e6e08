// Stands in for the profiler engine's description of one application in a Windows Store package.
namespace JetBrains.Profiler.Host;

public class PackageApplicationInfo
{
  public string AppUserModelId { get; set; }
}
