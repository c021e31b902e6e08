using System;
using JetBrains.Annotations;
using Mono.Debugging.Win32.CorAppDomainsInfo;

namespace Mono.Debugging.Win32.Utils
{
  /// <summary>The runtime an application domain runs on, as its core library's assembly version tells it.</summary>
  public static class RuntimeVersionUtil
  {
    public static readonly Version NET_8_VERSION = new Version(8, 0);

    public static readonly Version NET_9_VERSION = new Version(9, 0);

    /// <summary>Null while the domain or its core library is not known.</summary>
    [CanBeNull]
    public static Version GetRuntimeVersion([NotNull] CorAppDomainsManager appDomainsManager, ulong appDomainId) =>
      appDomainsManager.GetAppDomainInfoById(appDomainId)?.CorLib?.Metadata?.MetadataAssembly?.AssemblyName?.Version;
  }
}
