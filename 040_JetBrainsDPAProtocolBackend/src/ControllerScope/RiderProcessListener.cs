/*
 * Serves two Rider model calls, process starting and process attach, by passing their arguments to
 * the mediator on the sequential scheduler and turning its result into a protocol ProcessResult.
 * Each call creates its own ProcessListenerEvents and hands it to the mediator. It then fires
 * those events from the listener signals of the returned result, queuing each one back onto the
 * scheduler. These relays live only as long as the request lifetime, while the mediator call runs
 * under the constructor's lifetime. The attach path relays only the termination signals.
 */
using DPA.Core.ControllerScope;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Processing;
using DPA.Core.Util;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.DPA.Protocol.Backend.ControllerScope.Cpp;
using JetBrains.Lifetimes;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;
using JetBrains.Util.Concurrency.Threading;
using JetBrains.Annotations;

#nullable enable

namespace JetBrains.DPA.Protocol.Backend.ControllerScope
{
  public class RiderProcessListener
  {
    public RiderProcessListener(
      SequentialScheduler scheduler,
      DpaRiderModel dpaBackendModel,
      [NotNull]
      IRiderMediator riderMediator,
      Lifetime lifetime)
    {
      dpaBackendModel.ProcessStarting.SetAsync(async (requestLifetime, args) =>
      {
        // Created before the mediator call so the mediator can keep it; it is fired only by the
        // relays advised below.
        var processListenerEvents = new ProcessListenerEvents();
        // The mediator call runs on the sequential scheduler under the component lifetime, not the
        // request lifetime.
        var controllerProcessResult = await lifetime.StartAsync(scheduler, async () =>
        {
          return await riderMediator.OnProcessStarting(
            BuildConfigurationInfo(args.BuildConfigurationId),
            args.Debug,
            args.ExePath,
            new StartingEnvironmentVars(args.Env.DpaMode, args.Env.DpaAgentEnable, args.Env.ClrEnableProfiling,
              args.Env.EnableProfiling),
            processListenerEvents,
            args.Pid);
        });

        // Empty collector parameters map to SessionResult.EmptyModuleList and anything else to
        // result code 0. With no streaming file handle, both the handle and the owner pid become
        // 0.
        var processResult = new JetBrains.Rider.Model.ProcessResult((SessionResult) (controllerProcessResult.CollectorParameters.IsEmpty
            ? (int) SessionResult.EmptyModuleList
            : 0),
          controllerProcessResult.MediatorSessionId,
          controllerProcessResult.CollectorParameters.ToCollectorSessionArgs(),
          controllerProcessResult.StreamingFileHandle?.Handle ?? 0,
          controllerProcessResult.StreamingFileHandle?.OwnerPid ?? 0,
          controllerProcessResult.DetachEventName,
          controllerProcessResult.IgnoreProfiling);

        // The started process pid and debugger pid are passed on together as one tuple.
        processResult.ProcessListener.StartNotified.Advise(requestLifetime, args =>
        {
          // Queuing onto the scheduler fires the mediator's events on the same scheduler that ran
          // OnProcessStarting.
          scheduler.Queue(
            () => processListenerEvents.StartNotified.Fire((args.StartedProcessPid, args.DebuggerPid)));
        });

        processResult.ProcessListener.ProcessNotStarted.Advise(requestLifetime, (_) =>
        {
          scheduler.Queue(() => processListenerEvents.ProcessNotStarted.Fire());
        });

        processResult.ProcessListener.ProcessWillTerminate.Advise(requestLifetime, ((willBeDestroyed) => scheduler.Queue(() => processListenerEvents.ProcessWillTerminate.Fire(willBeDestroyed))));
        processResult.ProcessListener.ProcessTerminated.Advise(requestLifetime, (exitCode) => scheduler.Queue(() => processListenerEvents.ProcessTerminated.Fire(exitCode)));
        
        return processResult;
      });
      
      dpaBackendModel.ProcessAttach.SetAsync(async (requestLifetime, args) =>
      {
        var processListenerEvents = new ProcessListenerEvents();

        var controllerProcessResult = await lifetime.StartAsync(scheduler, async () =>
        {
          return await riderMediator.OnProcessAttach(
            BuildConfigurationInfo(args.BuildConfigurationId),
            args.Debug,
            args.Pid,
            args.ExePath,
            args.Monitoring,
            args.Native,
            processListenerEvents
          );
        });

        // Same mapping as the start path: empty parameters give EmptyModuleList, and a missing
        // handle gives zeros.
        var processResult = new JetBrains.Rider.Model.ProcessResult((SessionResult) (controllerProcessResult.CollectorParameters.IsEmpty
            ? (int) SessionResult.EmptyModuleList
            : 0),
          controllerProcessResult.MediatorSessionId,
          controllerProcessResult.CollectorParameters.ToCollectorSessionArgs(),
          controllerProcessResult.StreamingFileHandle?.Handle ?? 0,
          controllerProcessResult.StreamingFileHandle?.OwnerPid ?? 0,
          controllerProcessResult.DetachEventName,
          controllerProcessResult.IgnoreProfiling);
        
        processResult.ProcessListener.ProcessWillTerminate.Advise(requestLifetime, ((willBeDestroyed) => scheduler.Queue(() => processListenerEvents.ProcessWillTerminate.Fire(willBeDestroyed))));
        processResult.ProcessListener.ProcessTerminated.Advise(requestLifetime, (exitCode) => scheduler.Queue(() => processListenerEvents.ProcessTerminated.Fire(exitCode)));
        
        return processResult;
      });
    }
    
    /// <summary>
    /// A null configuration gets the name "Unknown configuration". Otherwise Debug and x64 give
    /// "Debug | x64". The identity is built from the same value in both cases.
    /// </summary>
    private static BuildConfigurationInfo BuildConfigurationInfo(RdConfigurationAndPlatform? rdConfigurationAndPlatform) => new BuildConfigurationInfo
    {
      Identity = new BuildConfigurationId(SolutionConfigurationsEx.CreateSolutionConfigurationAndPlatform(rdConfigurationAndPlatform)),
      Name = rdConfigurationAndPlatform == null
        ? "Unknown configuration"
        : $"{rdConfigurationAndPlatform.Configuration} | {rdConfigurationAndPlatform.Platform}"
    };
  }
}
