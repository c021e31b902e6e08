using System.Collections.Generic;

namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// The session's application domains, as the engine-independent code sees them.
  /// </summary>
  public interface IAppDomainsManager
  {
    IEnumerable<IModuleInfo> GetAllModules();

    /// <summary>Null when no domain has the id.</summary>
    IAppDomainInfo GetAppDomainInfoById(ulong id);
  }
}
