using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Debugging.Client.AppDomainsInfo;

namespace Mono.Debugging.Utils
{
  public static class AppDomainsInfoUtil
  {
    /// <summary>The loaded modules of all domains built from the same image (same MVID).</summary>
    public static IEnumerable<IModuleInfo<TModule>> GetModulesForMvid<TModule>(IAppDomainsManager<TModule> appDomainsManager, Guid mvid) =>
      appDomainsManager.GetAllModules().Where(module => module.Mvid == mvid);
  }
}
