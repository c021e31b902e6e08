/*
 * Starts a memory profiling session when the IDE asks for one, linking the solution's
 * DotMemoryHost model with the profiler process exposed by DotMemoryRiderExternalProcessComponent.
 * RunProfiling returns at once, and the real work waits until that component publishes a live
 * process lifetime. At that point it creates a host session, blocks new requests through
 * IRdCanStartProfiling, and sends the configuration file path once the process state becomes
 * Running. Host session commands are translated into backend commands, and the session is closed
 * locally if the process isn't running.
 */
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Configurations;
using JetBrains.Profiler.Windows.Info;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Backend.Features;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;

namespace JetBrains.DotMemory.Ide.Rider.SolutionComponents
{
    [SolutionComponent]
    public class DotMemoryProfilerEntryPoint
    {
        private readonly DotMemoryHost myDmHost;
        private readonly IRdCanStartProfiling myCanStartProfiling;
        private readonly ILogger myLogger;

        private readonly DotMemoryRiderExternalProcessComponent myExternalProcessComponent;
        
        /// <summary>
        /// Each RunProfiling call takes Next() of this sequence, which ends the previous request's
        /// subscription, so only the latest request keeps waiting on the process lifetime.
        /// </summary>
        private readonly SequentialLifetimes myProfileRequestLifetime;
        
        public DotMemoryProfilerEntryPoint(Lifetime lifetime, SolutionModel solutionModel, IRdCanStartProfiling canStartProfiling, 
            ILogger logger, DotMemoryRiderExternalProcessComponent externalProcessComponent)
        {
            myDmHost = solutionModel.GetCurrentSolution().GetDotMemoryHost();
            myCanStartProfiling = canStartProfiling;
            myLogger = logger;
            myExternalProcessComponent = externalProcessComponent;
            myProfileRequestLifetime = new SequentialLifetimes(lifetime);
            myLogger.Info("DM Profiler entry point created");
        }

        public RdTask<Unit> RunProfiling(ProfileConfiguration profileCfg, bool isAttach)
        {
            myLogger.Info("Memory profiling requested");
            // A process in Error state can't take the request, so the task is reported as
            // cancelled.
            if (myExternalProcessComponent.AppState.Value == RemoteApplicationState.Error) 
            { 
                myLogger.Warn("Cannot start memory profiling. Reason: Profiler process is terminated.");
                return RdTask.Cancelled<Unit>();
            }

            // An unfinished session already in place makes the call succeed without starting
            // another; a finished session, or none, lets it go on.
            if (myDmHost.ProfilingSession.HasValue() && !myDmHost.ProfilingSession.Value.IsFinished.Value)
            {
                myLogger.Info("Memory profiling session already exists.");
                return RdTask.Successful(Unit.Instance);
            }
            
            // Only memory profiling configurations are accepted; any other Info type cancels the
            // task.
            if (!(profileCfg.Info is MemoryInfo memInfo))
                return RdTask.Cancelled<Unit>();

            // The passed configuration is changed in place: finalizer collection is forced on, and
            // when attaching, allocation collection is switched off.
            memInfo.CollectFinalizers = true;
            if(isAttach)
                memInfo.CollectAllocations = Collect.Off;
            
            myExternalProcessComponent.ProcessLifetime.Subscribe(myProfileRequestLifetime.Next(), (processLifetime) =>
            {
                // ProcessLifetime starts as Lifetime.Terminated, so a value seen before any
                // process model exists is ignored.
                if (!processLifetime.IsAlive)
                    return;

                myLogger.Info("DotMemoryProfilerEntryPoint process lifetime has been aquired and is ready to launch a profiling session");

                // The nested lifetime lets the wait for Running be cancelled on its own when the
                // session closes early, without ending the process lifetime.
                var appStartLifetime = processLifetime.CreateNested();
                myCanStartProfiling.CanStartProfiling.Value = false;

                var session = new DotMemoryHostProfilingSession
                {
                    IsFinished = { Value = false }

                };

                myDmHost.ProfilingSession.Value = session;

                // AdviseOnce forwards only the first command of this session; later commands on it
                // are not handled here.
                session.SessionCommand.AdviseOnce(processLifetime, (command) =>
                {
                    myLogger.Info($"Requested profiling session termination. Termination reason: {command}");
                    
                    // With no running process there is nothing to forward, so the pending start is
                    // cancelled, the session is marked finished and profiling is allowed again.
                    if (myExternalProcessComponent.AppState.Value != RemoteApplicationState.Running)
                    {
                        appStartLifetime.Terminate();
                        session.IsFinished.Value = true;
                        myCanStartProfiling.CanStartProfiling.Value = true;
                        return;
                    }
                    
                    // Restore maps to TakeSnapshot and Complete maps to Complete. Any other
                    // command keeps NoCommand, the value the model holds between commands.
                    var cmdType = DotMemoryBackendSessionCommand.NoCommand;
                    switch (command)
                    {
                        case DotMemoryHostSessionCommandType.Restore:
                            cmdType = DotMemoryBackendSessionCommand.TakeSnapshot;
                            break;
                        case DotMemoryHostSessionCommandType.Complete:
                            cmdType = DotMemoryBackendSessionCommand.Complete;
                            break;
                    }

                    myExternalProcessComponent.Model.SessionCommand.Value = cmdType;
                    
                });
                // Runs once, the first time AppState is Running within appStartLifetime. The
                // configuration is written to a file and only its path is sent to the process.
                myExternalProcessComponent.AppState.SubscribeOnce(appStartLifetime.Lifetime,
                    state => state == RemoteApplicationState.Running,
                    _ =>
                    {
                        var fileName = profileCfg.CreateProfileConfigurationFile();
                        myExternalProcessComponent.Model.Profile.Fire(fileName.FullPath);
                    });
            });
            
            // Success here means the request was accepted, not that profiling has started.
            return RdTask.Successful(Unit.Instance);
        }
    }
}
