using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using Mono.Debugging.Client.AppDomainsInfo;

namespace Mono.Debugging.Win32.CorAppDomainsInfo
{
  /// <summary>
  /// Per-assembly registry of module infos, keyed by the ICorDebugModule itself. A module info that turns out to
  /// be the core library's is reported through <see cref="CorLibLoaded"/>.
  /// </summary>
  public class CorAssemblyInfo : ObjectInfoHolder<ICorDebugModule, ICorDebugModule, CorModuleInfo>, IAssemblyInfo<ICorDebugAssembly, ICorDebugModule>
  {
    public CorAssemblyInfo(Lifetime lifetime, [NotNull] CorDebuggerSession session, [NotNull] CorAppDomainInfo appDomainInfo, [NotNull] ICorDebugAssembly assembly)
      : base(lifetime)
    {
      Session = session;
      AppDomainInfo = appDomainInfo;
      Assembly = assembly;
    }

    public CorDebuggerSession Session { get; }

    public CorAppDomainInfo AppDomainInfo { get; }

    public ICorDebugAssembly Assembly { get; }

    public event Action<IModuleInfo<ICorDebugModule>> CorLibLoaded;

    [NotNull]
    public CorModuleInfo GetOrCreateModuleInfo([NotNull] ICorDebugModule module) => GetOrCreateObjectInfo(module);

    [CanBeNull]
    public CorModuleInfo TryGetModuleInfo([NotNull] ICorDebugModule module) => TryGetObjectInfo(module);

    [NotNull]
    public IEnumerable<CorModuleInfo> GetAllModules() => GetAllObjectsInfo();

    public bool RemoveModuleInfo([NotNull] ICorDebugModule module) => RemoveObjectInfo(module);

    IModuleInfo<ICorDebugModule> IAssemblyInfo<ICorDebugAssembly, ICorDebugModule>.GetOrCreateModuleInfo(ICorDebugModule module) => GetOrCreateModuleInfo(module);

    IModuleInfo<ICorDebugModule> IAssemblyInfo<ICorDebugAssembly, ICorDebugModule>.TryGetModuleInfo(ICorDebugModule module) => TryGetModuleInfo(module);

    IEnumerable<IModuleInfo<ICorDebugModule>> IAssemblyInfo<ICorDebugAssembly, ICorDebugModule>.GetAllModules() => GetAllModules();

    protected override ICorDebugModule GetKey(ICorDebugModule module) => module;

    protected override CorModuleInfo CreateObjectInfo(Lifetime lifetime, ICorDebugModule module)
    {
      var moduleInfo = new CorModuleInfo(lifetime, Session, this, module);
      if (moduleInfo.IsCorLib)
        CorLibLoaded?.Invoke(moduleInfo);
      return moduleInfo;
    }
  }
}
