/*
 * Tracks the debuggee's domains, assemblies and modules through the engine's own objects: the
 * GetOrCreate methods make an entry for an object on first sight, while the TryGet methods only
 * look one up.
 */
using System.Collections.Generic;

namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// The debuggee's domains, assemblies and modules, keyed by the engine's own objects.
  /// </summary>
  public interface IAppDomainsManager<TAppDomain, TAssembly, TModule>
  {
    IDebuggerSession Session { get; }

    /// <summary>
    /// Takes only the assembly, so callers need not know which domain holds it.
    /// </summary>
    IAssemblyInfo<TAssembly, TModule> GetOrCreateAssemblyInfo(TAssembly assembly);

    IModuleInfo<TModule> GetOrCreateModuleInfo(TModule module);

    IAppDomainInfo<TAppDomain, TAssembly, TModule> TryGetAppDomainInfo(TAppDomain appDomain);

    IAssemblyInfo<TAssembly, TModule> TryGetAssemblyInfo(TAssembly assembly);

    IModuleInfo<TModule> TryGetModuleInfo(TModule module);

    IEnumerable<IAppDomainInfo<TAppDomain, TAssembly, TModule>> GetAllAppDomains();
  }
}
