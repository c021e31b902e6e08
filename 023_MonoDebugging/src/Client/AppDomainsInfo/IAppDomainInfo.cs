using System.Collections.Generic;
using JetBrains.Metadata.Reader.API;

namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// An application domain of the debuggee, as the engine-neutral code sees it.
  /// </summary>
  public interface IAppDomainInfo
  {
    ulong Id { get; }

    string Name { get; }

    IDebuggerSession Session { get; }

    IEnumerable<IModuleInfo> GetAllModules();

    /// <summary>The custom attributes of the given type on the domain's assemblies.</summary>
    IEnumerable<IMetadataCustomAttribute> GetAssemblyAttributes(string attributeFullName);
  }
}
