using JetBrains.Annotations;
using JetBrains.Lifetimes;
using Mono.Debugger.Soft;
using Mono.Debugging.Client.AppDomainsInfo;

namespace Mono.Debugging.Soft.SoftDebuggerAppDomainsInfo
{
  /// <summary>Per-assembly cache of module infos, keyed by the module mirror's Id.</summary>
  public class SoftDebuggerAssemblyInfo : AssemblyInfoBase<long, AssemblyMirror, ModuleMirror, SoftDebuggerModuleInfo>
  {
    public SoftDebuggerAssemblyInfo(Lifetime lifetime, [NotNull] SoftDebuggerSession session, [NotNull] SoftDebuggerAppDomainInfo appDomainInfo, [NotNull] AssemblyMirror assembly)
      : base(lifetime, assembly)
    {
      Session = session;
      AppDomainInfo = appDomainInfo;
    }

    public SoftDebuggerSession Session { get; }

    public SoftDebuggerAppDomainInfo AppDomainInfo { get; }

    protected override long GetKey(ModuleMirror module) => module.Id;

    protected override SoftDebuggerModuleInfo CreateModuleInfo(Lifetime lifetime, ModuleMirror module) => new(lifetime, Session, this, module);
  }
}
