using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using Mono.Debugger.Soft;
using Mono.Debugging.Client.AppDomainsInfo;

namespace Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo
{
  /// <summary>
  /// Per-assembly cache of module infos, keyed by the module mirror's Id. A module info that turns out
  /// to be the core library's is reported through <see cref="CorLibLoaded"/>.
  /// </summary>
  public class SoftDebuggerAssemblyInfo : ObjectInfoHolder<long, ModuleMirror, SoftDebuggerModuleInfo>, IAssemblyInfo<AssemblyMirror, ModuleMirror>
  {
    public SoftDebuggerAssemblyInfo(Lifetime lifetime, [NotNull] SoftDebuggerSession session, [NotNull] SoftDebuggerAppDomainInfo appDomainInfo, [NotNull] AssemblyMirror assembly)
      : base(lifetime)
    {
      Session = session;
      AppDomainInfo = appDomainInfo;
      Assembly = assembly;
    }

    public SoftDebuggerSession Session { get; }

    public SoftDebuggerAppDomainInfo AppDomainInfo { get; }

    public AssemblyMirror Assembly { get; }

    public event Action<IModuleInfo<ModuleMirror>> CorLibLoaded;

    [NotNull]
    public SoftDebuggerModuleInfo GetOrCreateModuleInfo([NotNull] ModuleMirror module) => GetOrCreateObjectInfo(module);

    [CanBeNull]
    public SoftDebuggerModuleInfo TryGetModuleInfo([NotNull] ModuleMirror module) => TryGetObjectInfo(module);

    [NotNull]
    public IEnumerable<SoftDebuggerModuleInfo> GetAllModules() => GetAllObjectsInfo();

    IModuleInfo<ModuleMirror> IAssemblyInfo<AssemblyMirror, ModuleMirror>.GetOrCreateModuleInfo(ModuleMirror module) => GetOrCreateModuleInfo(module);

    IModuleInfo<ModuleMirror> IAssemblyInfo<AssemblyMirror, ModuleMirror>.TryGetModuleInfo(ModuleMirror module) => TryGetModuleInfo(module);

    IEnumerable<IModuleInfo<ModuleMirror>> IAssemblyInfo<AssemblyMirror, ModuleMirror>.GetAllModules() => GetAllModules();

    protected override long GetKey(ModuleMirror module) => module.Id;

    protected override SoftDebuggerModuleInfo CreateObjectInfo(Lifetime lifetime, ModuleMirror module)
    {
      var moduleInfo = new SoftDebuggerModuleInfo(lifetime, Session, this, module);
      if (moduleInfo.IsCorLib)
        CorLibLoaded?.Invoke(moduleInfo);
      return moduleInfo;
    }
  }
}
