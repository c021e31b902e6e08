using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Win32.CorAppDomainsInfo;

namespace Mono.Debugging.Win32.Utils
{
  /// <summary>Drops unloaded assemblies and modules from the session's application domains.</summary>
  public static class CorAppDomainsInfoUntil
  {
    /// <summary>False when the assembly's domain or the assembly is not known (already gone).</summary>
    public static bool RemoveAssemblyInfo([NotNull] CorAppDomainsManager appDomainsManager, [NotNull] ICorDebugAssembly assembly) =>
      appDomainsManager.TryGetAppDomainInfo(assembly.GetAppDomain())?.RemoveAssemblyInfo(assembly) ?? false;

    /// <summary>False when the module's assembly or the module is not known in the domain (already gone).</summary>
    public static bool RemoveModuleInfo([NotNull] CorAppDomainInfo appDomainInfo, [NotNull] ICorDebugModule module) =>
      appDomainInfo.TryGetAssemblyInfo(module.GetAssembly())?.RemoveModuleInfo(module) ?? false;
  }
}
