// Stands in for the profiler engine's host factory; the local host here knows no Windows Store packages.
using JetBrains.Lifetimes;
using JetBrains.Profiler.Configuration;

namespace JetBrains.Profiler.Host;

public static class HostUtil
{
  public static IHost CreateHost(IHostParameters hostParameters, Lifetime lifetime, IHostManager hostManager) => new LocalHost();

  private sealed class LocalHost : IHost
  {
    public PackageInfo[] GetMetroPackages(bool includeFrameworks) => new PackageInfo[0];
  }
}
