using System.Collections.Generic;

namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// One application domain of an engine, keeping the infos of its assemblies and modules.
  /// </summary>
  public interface IAppDomainInfo<TAppDomain, TAssembly, TModule>
  {
    IAssemblyInfo<TAssembly, TModule> GetOrCreateAssemblyInfo(TAssembly assembly);

    IModuleInfo<TModule> GetOrCreateModuleInfo(TModule module);

    IEnumerable<IAssemblyInfo<TAssembly, TModule>> GetAllAssemblies();

    bool RemoveAssemblyInfo(TAssembly assembly);

    IEnumerable<IModuleInfo<TModule>> GetAllModules();
  }
}
