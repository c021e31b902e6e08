using Mono.Debugging.Autofac;
using Mono.Debugging.Client.ModulesView;
using Mono.Debugging.ModuleSymbols;
using Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Soft.ModulesView
{
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftModulesView : ModulesView<SoftDebuggerModuleInfo>
  {
    protected override void OnSymbolsChanged(SoftDebuggerModuleInfo moduleInfo, SymbolsLoadingResult result)
    {
      if (result.IsSuccess)
        moduleInfo.Symbols.DisableDecompiledSources();

      // Every module with the same MVID, across app domains, is rebound, because external symbols
      // are shared by MVID.
      foreach (var module in AppDomainsInfoUtil.GetModulesForMvid(moduleInfo.Session.AppDomainsManager, moduleInfo.Mvid))
        moduleInfo.Session.BreakpointsManager.RebindBreakpointsForModule(module.Module);
    }

    protected override void OnDecompiledSourcesToggled(SoftDebuggerModuleInfo moduleInfo)
    {
      foreach (var module in AppDomainsInfoUtil.GetModulesForMvid(moduleInfo.Session.AppDomainsManager, moduleInfo.Mvid))
        moduleInfo.Session.BreakpointsManager.RebindBreakpointsForModule(module.Module);
    }
  }
}
