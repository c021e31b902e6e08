using System.Collections.Generic;

namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// The modules of all domains, with the engine's own module objects.
  /// </summary>
  public interface IAppDomainsManager<TModule>
  {
    IEnumerable<IModuleInfo<TModule>> GetAllModules();
  }
}
