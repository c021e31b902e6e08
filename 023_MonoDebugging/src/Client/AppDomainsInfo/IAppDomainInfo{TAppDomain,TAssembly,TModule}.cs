using System.Collections.Generic;

namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// An application domain with the engine's own domain, assembly and module objects.
  /// </summary>
  public interface IAppDomainInfo<TAppDomain, TAssembly, TModule>
  {
    TAppDomain AppDomain { get; }

    IAssemblyInfo<TAssembly, TModule> GetOrCreateAssemblyInfo(TAssembly assembly);

    IModuleInfo<TModule> GetOrCreateModuleInfo(TModule module);

    IEnumerable<IAssemblyInfo<TAssembly, TModule>> GetAllAssemblies();

    bool RemoveAssemblyInfo(TAssembly assembly);

    IEnumerable<IModuleInfo<TModule>> GetAllModules();
  }
}
