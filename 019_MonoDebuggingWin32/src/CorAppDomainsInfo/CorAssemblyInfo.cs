using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using Mono.Debugging.Client.AppDomainsInfo;

namespace Mono.Debugging.Win32.CorAppDomainsInfo
{
  /// <summary>Per-assembly registry of module infos, keyed by the ICorDebugModule itself.</summary>
  public class CorAssemblyInfo : AssemblyInfoBase<ICorDebugModule, ICorDebugAssembly, ICorDebugModule, CorModuleInfo>
  {
    public CorAssemblyInfo(Lifetime lifetime, [NotNull] CorDebuggerSession session, [NotNull] CorAppDomainInfo appDomainInfo, [NotNull] ICorDebugAssembly assembly)
      : base(lifetime, assembly)
    {
      Session = session;
      AppDomainInfo = appDomainInfo;
    }

    public CorDebuggerSession Session { get; }

    public CorAppDomainInfo AppDomainInfo { get; }

    public bool RemoveModuleInfo([NotNull] ICorDebugModule module) => RemoveObjectInfo(module);

    protected override ICorDebugModule GetKey(ICorDebugModule module) => module;

    protected override CorModuleInfo CreateModuleInfo(Lifetime lifetime, ICorDebugModule module) => new(lifetime, Session, this, module);
  }
}
