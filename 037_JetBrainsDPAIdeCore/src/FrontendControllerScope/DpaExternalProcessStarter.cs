/*
 * Configures the generic external process starter for the DPA backend. It passes the directory
 * that contains this assembly and the name JetBrains.DPA.Protocol.Backend to the base starter. It
 * also passes through the process kind, environment mutator, start-info patcher, facade, shell
 * locks and sequential scheduler, together with a logger for this type.
 */
using System.IO;
using JetBrains.Annotations;
using JetBrains.AvaloniaExternal.Backend;
using JetBrains.Lifetimes;
using JetBrains.Rd.Base;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Ide.Core.FrontendControllerScope
{
  public class DpaExternalProcessStarter :
    ExternalProcessStarter<RdExtBase>
  {
    public DpaExternalProcessStarter(SequentialScheduler scheduler, JetBrains.Application.Threading.IShellLocks shellLocks,
      ExternalProcessKind kind,
      IExternalProcessEnvironmentMutator mutator, [NotNull] Application.Processes.IProcessStartInfoPatcher processInfoPatcher, IExternalProcessFacade<RdExtBase> facade, Lifetime lifetime)
      : base(
        typeof(DpaExternalProcessStarter).Assembly.GetPath().Directory,
        "JetBrains.DPA.Protocol.Backend",
        kind, string.Empty, lifetime, mutator,
        Logger.GetLogger<DpaExternalProcessStarter>(),
        shellLocks,processInfoPatcher, facade, scheduler)
    {
    }
  }
}
