using System.Collections.Generic;

namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// An assembly loaded in a domain, with the engine's own assembly and module objects.
  /// </summary>
  public interface IAssemblyInfo<TAssembly, TModule>
  {
    TAssembly Assembly { get; }

    IModuleInfo<TModule> GetOrCreateModuleInfo(TModule module);

    IModuleInfo<TModule> TryGetModuleInfo(TModule module);

    IEnumerable<IModuleInfo<TModule>> GetAllModules();
  }
}
