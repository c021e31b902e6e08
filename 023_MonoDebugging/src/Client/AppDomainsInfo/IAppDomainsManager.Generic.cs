using System.Collections.Generic;

namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// The session-wide cache of an engine's application domains; assemblies and modules are reached
  /// through their owning domain.
  /// </summary>
  public interface IAppDomainsManager<TAppDomain, TAssembly, TModule>
  {
    IDebuggerSession Session { get; }

    IAssemblyInfo<TAssembly, TModule> GetOrCreateAssemblyInfo(TAssembly assembly);

    IModuleInfo<TModule> GetOrCreateModuleInfo(TModule module);

    IAppDomainInfo<TAppDomain, TAssembly, TModule> TryGetAppDomainInfo(TAppDomain appDomain);

    IAssemblyInfo<TAssembly, TModule> TryGetAssemblyInfo(TAssembly assembly);

    IModuleInfo<TModule> TryGetModuleInfo(TModule module);

    IEnumerable<IAppDomainInfo<TAppDomain, TAssembly, TModule>> GetAllAppDomains();
  }
}
