using System.Collections.Generic;

namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// The debuggee's application domains and what they hold.
  /// </summary>
  public interface IAppDomainsManager
  {
    IEnumerable<IModuleInfo> GetAllModules();

    /// <summary>Null when no domain has this id.</summary>
    IAppDomainInfo GetAppDomainInfoById(ulong id);
  }
}
