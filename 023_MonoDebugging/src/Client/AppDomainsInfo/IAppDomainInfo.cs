using System.Collections.Generic;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// One application domain of the debuggee, as the engine-independent code sees it.
  /// </summary>
  public interface IAppDomainInfo
  {
    IDebuggerSession Session { get; }

    IEnumerable<IModuleInfo> GetAllModules();

    /// <summary>The attributes of the given full name on all assemblies of the domain.</summary>
    IEnumerable<IMetadataCustomAttribute> GetAssemblyAttributes(string attributeFullName);
  }
}
