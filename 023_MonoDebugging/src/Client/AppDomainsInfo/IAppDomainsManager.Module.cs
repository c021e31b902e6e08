using System.Collections.Generic;

namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>
  /// The session's modules of an engine whose module handle is <typeparamref name="TModule"/>.
  /// </summary>
  public interface IAppDomainsManager<TModule>
  {
    IEnumerable<IModuleInfo<TModule>> GetAllModules();
  }
}
