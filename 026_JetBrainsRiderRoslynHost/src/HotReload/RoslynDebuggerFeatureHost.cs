/*
 * Tells a debugger session whether the Roslyn worker is running, but only after hot reload becomes
 * active. Registering a session starts a main-thread read that waits for the hot reload status to
 * become true once. It then creates a lifetime nested in the session. Under that lifetime, the
 * model's RoslynWorkerStarted flag is set true while the initialized monitor reports the worker
 * up. The flag is set false when that worker period ends or the worker exits unexpectedly.
 */
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Debugger.Host;
using JetBrains.ProjectModel;
using JetBrains.Rd.Base;
using JetBrains.Rider.Model.DebuggerHostToWorker;
using JetBrains.Roslyn.Host.ExternalProcess;
using JetBrains.Roslyn.Host.Integration.Monitor;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Lifetimes;
using JetBrains.Threading;

namespace JetBrains.Rider.Roslyn.Host.HotReload
{
    [SolutionComponent(Instantiation.DemandAnyThreadUnsafe)]
    public class RoslynDebuggerFeatureHost : IDebuggerFeatureHost
    {
        private readonly RoslynHotReloadStatus myHotReloadStatus;
        private readonly RoslynExternalProcessManager myRoslynExternalProcess;
        private readonly RoslynInitializedMonitor myRoslynInitializedMonitor;

        public RoslynDebuggerFeatureHost(
            RoslynHotReloadStatus hotReloadStatus,
            RoslynExternalProcessManager workerExternalProcess,
            RoslynInitializedMonitor roslynInitializedMonitor)
        {
            myHotReloadStatus = hotReloadStatus;
            myRoslynExternalProcess = workerExternalProcess;
            myRoslynInitializedMonitor = roslynInitializedMonitor;
        }

        public void RegisterDebuggerSession(
            Lifetime debuggerSessionLifetime,
            long sessionId,
            DebuggerWorkerToHostModel model)
        {
            // NoAwait discards the returned task, so registration returns without waiting for this
            // body to run.
            ShellLifetimes.StartMainRead(debuggerSessionLifetime, () =>
            {
                myHotReloadStatus.HotReloadIsActive
                    .WhenTrueOnce(debuggerSessionLifetime, () =>
                    {
                        // The nested lifetime lets an unexpected worker exit end both
                        // subscriptions below without ending the debugger session.
                        var roslynLifetime = debuggerSessionLifetime.CreateNested();

                        myRoslynExternalProcess.WorkerExitedUnexpectedly.Change.Advise(roslynLifetime.Lifetime, exited =>
                        {
                            // Only a change to true is acted on.
                            if (!exited) return;
                            // Terminating first ends both subscriptions made under this lifetime,
                            // then the flag is cleared.
                            roslynLifetime.Terminate();
                            model.RoslynWorkerStarted.Set(false);
                        });

                        myRoslynInitializedMonitor.Initialized.WhenTrue(roslynLifetime.Lifetime, workerLifetime =>
                        {
                            model.RoslynWorkerStarted.Set(true);
                            workerLifetime.OnTermination(() =>
                            {
                              model.RoslynWorkerStarted.Set(false);
                            });
                        });
                    });
            }).NoAwait();
        }
    }
}
