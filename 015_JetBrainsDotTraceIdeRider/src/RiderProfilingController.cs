/*
 * Mirrors profiler host events into the Rider session model so the IDE can show profiled processes
 * and their snapshots. BeforeProfilingStarted has to run before anything else: it creates the
 * connection, current-core and download trackers for the given profiler lifetime and subscribes
 * every handler. Each profiled process becomes an RdControllerProcess in SessionProcesses. When a
 * core becomes application-active, a Pending RdControllerSnapshot for its pid is appended to
 * SessionSnapshots; download events, drop commands and finished snapshots then update or remove
 * the newest entry for that pid. The myPidForStatusResetAfterDrop field ties a drop command to the
 * process status chosen at the next state change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application.Progress;
using JetBrains.Application.Threading;
using JetBrains.Common.CallTreeStorage;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Collections;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Units;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.DotTrace.Sessions;
using JetBrains.IDE.UI.Extensions.Properties;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.Profiler.Configurations;
using JetBrains.Profiler.Host;
using JetBrains.Profiler.Launcher;
using JetBrains.Profiler.Profile;
using JetBrains.Profiler.Snapshot.Storage;
using JetBrains.ProfilingInstance;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Logging;
using ProfilerCoreCommand = JetBrains.Rider.Model.ProfilerCoreCommand;
using RdControllerProcess = JetBrains.Rider.Model.RdControllerProcess;
using RdControllerProcessStatus = JetBrains.Rider.Model.RdControllerProcessStatus;
using RdControllerSnapshot = JetBrains.Rider.Model.RdControllerSnapshot;
using RdControllerSnapshotStatus = JetBrains.Rider.Model.RdControllerSnapshotStatus;

namespace JetBrains.DotTrace.Ide.Rider
{
    /// <summary>
    /// Holds no model state of its own: the processes and snapshots it manages all live in the
    /// DotTraceActiveSession collections, and every lookup searches those collections by pid.
    /// </summary>
    public class RiderProfilingController : ICustomProfilingViewer
    {
        /// <summary>
        /// Created in BeforeProfilingStarted, so it is null until that call; OnSnapshotDone relies
        /// on it to reject pids it does not track.
        /// </summary>
        private ConnectionsManager myConnections;
        /// <summary>
        /// Tracks which cores are active; the drop handler and the duration timer read its process
        /// list.
        /// </summary>
        private SelectedCoreContainer myCurrentCore;

        private SnapshotsDownloadEvents myOperations;
        private IProfilingSession mySessionDataW;
        private readonly LogKeeper myLogKeeper;

        private readonly ILogger myLogger = Logger.GetLogger<RiderProfilingController>();

        private readonly Lifetime myLifetime;
        private readonly IThreading myThreading;
        private readonly DotTraceActiveSession mySession;
        private readonly ICurrentSessionController mySessionController;
        private readonly ShellRdDispatcher myDispatcher;
        private readonly IRecentSnapshotsStorage myRecentSnapshotsStorage;
        private IHostProfileSubscription myHostProfileSubscription;
        private IdMap<ILiveRecentSnapshot> myIdMap;

        /// <summary>
        /// -1 means no pending reset. A drop stores the dropped pid here, so the next non-active
        /// state of that core shows Dropped instead of Running; any core becoming ApplicationActive
        /// clears it.
        /// </summary>
        private int myPidForStatusResetAfterDrop = -1;

        public RiderProfilingController(Lifetime lifetime, DotTraceActiveSession session,
            ICurrentSessionController sessionController, LogKeeper logger, IThreading threading,
            ShellRdDispatcher dispatcher, IRecentSnapshotsStorage recentSnapshotsStorage)
        {
            myLifetime = lifetime;
            myThreading = threading;
            mySession = session;
            mySessionController = sessionController;

            myLogKeeper = logger;
            myDispatcher = dispatcher;
            myRecentSnapshotsStorage = recentSnapshotsStorage;
        }

        /// <summary>
        /// The map is used in OnSnapshotDoneImpl to generate the id stored on a snapshot entry, so
        /// it must be bound before a snapshot with an artefact completes.
        /// </summary>
        public void BindDataRuleArtefactsTo(IdMap<ILiveRecentSnapshot> map)
        {
            myIdMap = map;
        }

        /// <summary>
        /// Whether the subscription supports DETACH at all; OnCoreStateChanged combines it with
        /// each core's own CanClose check.
        /// </summary>
        private bool IsDetachPossible { get; set; }

        public void BeforeProfilingStarted(Lifetime profilerLt, IHostProfileSubscription hostProfileSubscription)
        {
            // Every subscription below uses profilerLt, so all handlers stop when that profiling
            // run ends.
            myConnections = new ConnectionsManager(profilerLt, myThreading, hostProfileSubscription);
            myConnections.ConnectionAdded +=
                (core) => { OnCoreAdded(profilerLt, core as IMeasureCoreHostProfile); };

            myConnections.CoreStateChanged +=
                (core, state, newState) => OnCoreStateChanged(core as IMeasureCoreHostProfile, state, newState);

            myConnections.ConnectionRemoved +=
                (core) => { OnCoreRemoved(core as IMeasureCoreHostProfile); };

            // The pair carries the recent-snapshot artefact first and the process info, whose
            // ProcessId is used, second.
            mySessionController.SnapshotDone.Advise(profilerLt,
                pair => OnSnapshotDone(pair.First, pair.Second.ProcessId));

            // Captured so PresentableAppName can use the session configuration; OnCoreAdded falls
            // back to the controller's Data if this has not fired yet.
            mySessionController.SessionCreated.Advise(profilerLt, data => mySessionDataW = data);


            // Events from this container pass analyzeStatesSwitch = false, so they only refresh
            // the process status; dropping on a crash and creating snapshot entries happen only
            // for ConnectionsManager events, which keeps each transition from being handled twice.
            myCurrentCore = new SelectedCoreContainer(myConnections, myThreading);
            myCurrentCore.CurrentCoreStateChanged +=
                (core, oldState, newState) =>
                    OnCoreStateChanged(core as IMeasureCoreHostProfile, oldState, newState, false);

            // Per-core commands carry a pid, while session commands pass -1, which the drop
            // handler treats as all active cores.
            mySession.CoreCommand.Advise(profilerLt,
                command => OnCoreCommandSelectDrop(command.Command, command.Pid));
            mySession.SessionCommand.Advise(profilerLt, command => OnCoreCommandSelectDrop(command, -1));

            // On termination OnSessionFinished settles every snapshot status and disables the kill
            // command.
            profilerLt.OnTermination(OnSessionFinished);

            myOperations = new SnapshotsDownloadEvents(profilerLt, hostProfileSubscription);
            myOperations.SnapshotStarted += core => OnSnapshotDownloadStarted(core as IMeasureCoreHostProfile);
            myOperations.SnapshotFinished += core => OnSnapshotDownloadFinished(core as IMeasureCoreHostProfile);
            myOperations.SnapshotStateChanged += (core, status) => OnSnapshotDownloadProgress(core as IMeasureCoreHostProfile, status);

            // Log messages become session error messages; the error flag is true only for
            // AlertSeverity.Error, and lower severities are passed as non-errors.
            myLogKeeper.MessageAdded += info =>
                mySession.ErrorMessages.Add(new RdDotTraceMessage(info.ProcessId, info.Message,
                    info.Severity == AlertSeverity.Error));

            // Kill and detach availability come from the close ways the host subscription
            // supports; OnCoreAdded and OnCoreStateChanged refresh detach later.
            mySession.IsKillPossible.Value =
                hostProfileSubscription.SupportedCoreCloseWays.Contains(CoreCloseWay.DROP);
            mySession.IsDetachAvailable.Value = IsDetachPossible =
                hostProfileSubscription.SupportedCoreCloseWays.Contains(CoreCloseWay.DETACH);
            mySession.IsUnderAPI.Value = false;

            myHostProfileSubscription = hostProfileSubscription;
            myLogger.Info("--Controller--: [BeforeProfilingStarted] subscription done");

             // timer is required to display snapshot length by second
            TimerUtil.CreateTimer(profilerLt, TimeSpan.FromSeconds(1), UpdateSnapshotDuration);
        }

        private void OnSessionFinished()
        {
            myLogger.Info("--Controller--: Firing an event [SessionIsFinished]");

            // Each snapshot is settled by whether its file exists: an existing file means
            // Succeeded, anything else means Dropped. The update is queued on the dispatcher, as
            // the other model changes from host events are.
            foreach (var snapshot in mySession.SessionSnapshots)
            {
                myDispatcher.Queue(() =>
                {
                    snapshot.Status.Value = FileSystemPath.TryParse(snapshot.Path.Value,
                        FileSystemPathInternStrategy.Memory).Exists == FileSystemPath.Existence.Existing
                        ? RdControllerSnapshotStatus.Succeeded
                        : RdControllerSnapshotStatus.Dropped;
                });
            }

            // Freeze commands
            myDispatcher.Queue(() =>
                myLogger.CatchSilent(() =>
                {
                    // freeze KILL command
                    mySession.IsKillPossible.Value = false;
                    mySession.SessionIsFinished.Value = true;
                }));
        }

        /// <summary>
        /// Runs the drop handler with pid -1, which removes the newest snapshot entry of every
        /// active core, as a session-wide Drop command would.
        /// </summary>
        public void EmulateCloseProfilerCommand()
        {
            myLogger.Info("--Controller--: Entered en emulation mode for DROP command");
            OnCoreCommandSelectDrop(ProfilerCoreCommand.Drop, -1);
        }

        private void OnCoreAdded(Lifetime profileLifetime, IMeasureCoreHostProfile core)
        {
            // Adds a Running process entry for a new core, named from the executable file name and
            // command line.
            myLogger.Info($"--Controller--: Firing an event {nameof(OnCoreAdded)} for core {core.ProfileeProcessInfo.CommandLine}");

            mySession.IsDetachPossible.Value = IsDetachPossible =
                myHostProfileSubscription.SupportedCoreCloseWays.Contains(CoreCloseWay.DETACH);


            // ??= keeps a session already received from SessionCreated and reads the controller's
            // Data only when none arrived.
            mySessionDataW ??= mySessionController.Data;

            // Initialize process in model
            var processInfo = core.ProfileeProcessInfo;
            var pid = processInfo.ProcessId;
            var processName = FileSystemPath.Parse(core.ProfileeProcessInfo.Executable).Name;
            var cmdline = processInfo.CommandLine;
            var process = new RdControllerProcess(pid)
            {
                Name =
                {
                    Value = RecentSnapshotExt.PresentableAppName(processName, cmdline, mySessionDataW?.Configuration)
                },
                Cmdline =
                {
                    Value = cmdline
                },
                Status =
                {
                    Value = RdControllerProcessStatus.Running
                }
            };

            // If cmdline changes after initialization, update process in model
            if (cmdline.IsNullOrEmpty())
            {
                // Runs only when the command line was empty at connect time. The handler skips
                // empty updates, and on the first non-empty one renames both the process and every
                // snapshot entry with the same pid through the dispatcher.
                core.CommandLine.Change.Advise_HasNew(profileLifetime, args =>
                {
                    var newCmdline = args.New;
                    if (newCmdline.IsNullOrEmpty())
                        return;

                    var newPresentableAppName = RecentSnapshotExt.PresentableAppName(processName, newCmdline,
                        mySessionDataW?.Configuration);
                    myDispatcher.Queue(() =>
                    {
                        process.Cmdline.Value = newCmdline;
                        process.Name.Value = newPresentableAppName;

                        // Also update snapshots with the same PID
                        foreach (var snapshot in mySession.SessionSnapshots)
                        {
                            if (snapshot.Pid == pid)
                            {
                                snapshot.Process.Value = newPresentableAppName;
                            }
                        }
                    });
                });
            }

            // The process is added directly, while later name changes are queued through the
            // dispatcher.
            mySession.SessionProcesses.Add(process);
        }

        private void OnCoreRemoved(IMeasureCoreHostProfile core)
        {
            myLogger.Info($"--Controller--: Firing an event {nameof(OnCoreRemoved)} for process PID {core.ProfileeProcessInfo.ProcessId}");
            // CatchSilent keeps an exception here from escaping into the connection manager's
            // event.
            myLogger.CatchSilent(() =>
            {
                var process = GetProcess(core.ProfileeProcessInfo.ProcessId);
                if (process == null) return;

                // A core removed while still Profiling has its newest entry completed with no
                // file, so the path, size and artefact id stay empty.
                if (process.Status.Value == RdControllerProcessStatus.Profiling)
                {
                    OnSnapshotDoneImpl(core.ProfileeProcessInfo.ProcessId);
                }

                process.Status.Value = RdControllerProcessStatus.Removed;
            });
        }


        /// <summary>
        /// Maps a core state change to a process status. Examples: ApplicationActive gives
        /// Profiling; CollectProcessCompleted or ApplicationActive followed by Unknown gives
        /// Removed; any other state gives Running, or Dropped when the pid matches the last drop;
        /// RunningUnderProfilingAPI gives Running; ProfileeCriticalError gives Terminating.
        /// </summary>
        private void OnCoreStateChanged(IMeasureCoreHostProfile core, MeasureCoreHostProfileStates oldState,
            MeasureCoreHostProfileStates newState, bool analyzeStatesSwitch = true)
        {
            myLogger.Info($"--Controller--: Core {core.ProfileeProcessInfo.Executable} is firing an event {newState} (was {oldState})");

            var isApplicationActive = newState.Equals(MeasureCoreHostProfileStates.ApplicationActive);

            RdControllerProcessStatus processStatus;

            if (newState.Equals(MeasureCoreHostProfileStates.RunningUnderProfilingAPI) ||
                newState.Equals(MeasureCoreHostProfileStates.ProfileeCriticalError))
            {
                myLogger.Info(newState.Equals(MeasureCoreHostProfileStates.RunningUnderProfilingAPI)
                    ? "--Controller--: Running under the ProfilingAPI "
                    : "--Controller--: Critical error detected for the core ");

                // drop the snapshot if the profilee crashed while active
                if (
                    newState.Equals(MeasureCoreHostProfileStates.ProfileeCriticalError) &&
                    oldState.Equals(MeasureCoreHostProfileStates.ApplicationActive) && analyzeStatesSwitch)
                {
                    // A crash during active profiling discards that core's current snapshot entry
                    // the same way a user Drop would.
                    OnCoreCommandSelectDrop(ProfilerCoreCommand.Drop,
                        core.ProfileeProcessInfo.ProcessId);
                }

                // UI: reset process status in model
                processStatus = newState.Equals(MeasureCoreHostProfileStates.RunningUnderProfilingAPI)
                    ? RdControllerProcessStatus.Running
                    : RdControllerProcessStatus.Terminating;
            }
            else
            {
                // Detach is offered only if the subscription supports it and this particular core
                // can still close that way.
                mySession.IsDetachPossible.Value = IsDetachPossible && core.CanClose(CoreCloseWay.DETACH);

                // UI: change process status in model
                if ((oldState.Equals(MeasureCoreHostProfileStates.CollectProcessCompleted) ||
                     oldState.Equals(MeasureCoreHostProfileStates.ApplicationActive)) &&
                    newState.Equals(MeasureCoreHostProfileStates.Unknown))
                {
                    processStatus = RdControllerProcessStatus.Removed;
                }
                else if (isApplicationActive)
                {
                    processStatus = RdControllerProcessStatus.Profiling;
                    // A new profiling period starts, so an earlier drop no longer affects how this
                    // or any other core is shown.
                    myPidForStatusResetAfterDrop = -1;
                }
                else // Other states
                {
                    processStatus = myPidForStatusResetAfterDrop == core.ProfileeProcessInfo.ProcessId
                        ? RdControllerProcessStatus.Dropped
                        : RdControllerProcessStatus.Running;
                }

                // The kill command is re-enabled only in this branch; the API and critical-error
                // states leave it unchanged.
                mySession.IsKillPossible.Value = true;
            }

            var process = GetProcess(core.ProfileeProcessInfo.ProcessId);
            if (process != null)
            {
                // Unlike the download handlers, this writes the status directly instead of queuing
                // it through the dispatcher.
                process.Status.Value = processStatus;
                myLogger.Info($"--Controller--: Post Core {core.ProfileeProcessInfo.Executable} receives RIDER stauts {processStatus}");
            }

            // a new snapshot entry is created when the application becomes active
            if (analyzeStatesSwitch && !(oldState == newState) && isApplicationActive)
            {
                // Requiring oldState != newState keeps a repeated ApplicationActive event from
                // adding a second Pending entry for the same pid.
                OnSnapshotVirtualCreate(core.ProfileeProcessInfo);
            }
        }

        /// <summary>
        /// Adds a Pending snapshot entry before any snapshot file exists, named like the process
        /// from the executable file name and command line.
        /// </summary>
        private void OnSnapshotVirtualCreate(ProfileeProcessInfo processInfo)
        {
            myLogger.Info("++Controller++: Firing an event SnapshotCreated");
            var appFileName = FileSystemPath.TryParse(processInfo.Executable, FileSystemPathInternStrategy.Memory).Name;
            var presentableAppName =
                RecentSnapshotExt.PresentableAppName(appFileName, processInfo.CommandLine, mySessionDataW?.Configuration);

            mySession.SessionSnapshots.Add(CreateSnapshotEntry(processInfo.ProcessId, presentableAppName));
        }

        private RdControllerSnapshot CreateSnapshotEntry(int pid, string name)
        {
            // The UTC timestamp is the start point UpdateSnapshotDuration measures from.
            var snapshot = new RdControllerSnapshot(pid, DateTime.Now.ToUniversalTime())
            {
                Process =
                {
                    Value = name
                },
                Status =
                {
                    Value = RdControllerSnapshotStatus.Pending
                },
                Duration =
                {
                    Value = 0
                }
            };
            // Size, path and artefact id start empty and are filled in by OnSnapshotDoneImpl.
            snapshot.Size.Value = snapshot.Path.Value = snapshot.ArtefactId.Value = "";
            return snapshot;
        }


        private void OnSnapshotDone(IRecentSnapshot artefact, int processId)
        {
            // Snapshots for pids the connection manager does not know are ignored.
            var coreGuid = myConnections.GetCoreGuid(processId);
            if (!coreGuid.HasValue)
                return;

            var filePath = artefact.IndexFilePath.Value;
            // Size is the index file length, formatted as text in the current UI culture.
            var size = FileSizeToStringConverter.Convert(
                SnapshotUtil.GetLength(NullProgressIndicator.Create(), filePath),
                CultureInfo.CurrentCulture);
            if (myRecentSnapshotsStorage.TryLoadLiveSnapshot(myLifetime,
                filePath, out var liveRecentSnapshot))
            {
                // The index path of the loaded live snapshot is recorded on the entry, not the
                // artefact's own path.
                OnSnapshotDoneImpl(processId, liveRecentSnapshot.IndexFilePath.Value, liveRecentSnapshot, size);
                return;
            }

            // Raised when storage cannot load the snapshot, so no entry is completed for it.
            throw new ApplicationException("Recent snapshot cannot be loaded from storage");
        }

        private void OnSnapshotDoneImpl(int pid, FileSystemPath indexFile = null,
            ILiveRecentSnapshot artefact = null,
            string size = "")
        {
            var fullSnapshotPath = indexFile != null ? indexFile.FullPath : string.Empty;
            myLogger.Info("++Controller++: Firing an event SnapshotDone with file [{0}]", fullSnapshotPath);

            // The generated id links the model entry to the artefact registered in myIdMap;
            // without an artefact the entry gets an empty id.
            var rsId = artefact != null ? myIdMap.AddAndGenerateId(artefact) : string.Empty;
            var shouldAddSnapshot = false;

            var snapshot = GetSnapshot(pid);
            // The newest entry for the pid is filled in, but if there is none or it already
            // Succeeded, a new entry is created. For example, a second snapshot for pid 42 with no
            // Pending entry in between gets its own row, and the first one stays unchanged.
            if (snapshot == null || snapshot.Status.Value == RdControllerSnapshotStatus.Succeeded)
            {
                shouldAddSnapshot = true;
                var process = GetProcess(pid);
                // The new entry takes its name from the process entry for the same pid.
                snapshot = CreateSnapshotEntry(pid, process.Name.Value);
            }

            snapshot.Status.Value = RdControllerSnapshotStatus.Succeeded;
            snapshot.Path.Value = fullSnapshotPath;
            snapshot.Size.Value = size;
            if (rsId != null)
                snapshot.ArtefactId.Value = rsId;
            if (shouldAddSnapshot)
                mySession.SessionSnapshots.Add(snapshot);
        }

        private void OnCoreCommandSelectDrop(ProfilerCoreCommand command, int pid)
        {
            // Commands other than Drop and Kill are ignored here.
            if (command == ProfilerCoreCommand.Drop || command == ProfilerCoreCommand.Kill)
            {
                myLogger.Info("--Controller--: Firing an event SnapshotRemoved on DROP for " + (pid != -1 ? $"process: coreId = {pid}" : "ALL processes (session command)"));

                // A short-lived lifetime is used only to take a snapshot of the current process
                // list, so the sink's subscription ends when the loop finishes.
                Lifetime.Using(lt =>
                {
                    foreach (var process in myCurrentCore.Processes.ToSink(lt).Value.Where(c => myCurrentCore.IsActiveCore(c)))
                    {
                        if (pid != -1 && pid != process.ProfileeProcessInfo.ProcessId) continue;

                        myLogger.Info($"--Controller--: Removing snapshot information for core {process.ProfileeProcessInfo.Executable}");
                        // Only the newest entry for the core is removed; earlier Succeeded entries
                        // for the same pid remain.
                        mySession.SessionSnapshots.Remove(GetSnapshot(process.ProfileeProcessInfo.ProcessId));
                        // With pid -1 and several active cores, only the pid handled last is
                        // remembered.
                        myPidForStatusResetAfterDrop = process.ProfileeProcessInfo.ProcessId;
                    }
                });
            }
        }


        /// <summary>
        /// Called every second by the timer. For each active core it sets the newest entry's
        /// duration to the whole seconds since its timestamp; the cast truncates, so 90.7 s shows
        /// as 90.
        /// </summary>
        private void UpdateSnapshotDuration()
        {
            if (!myCurrentCore.HaveAnyConnection) return;

            foreach (var core in myCurrentCore.Processes.GetValue())
            {
                if (!myCurrentCore.IsActiveCore(core))
                    continue;

                var snapshot = GetSnapshot(core.ProfileeProcessInfo.ProcessId);
                if (snapshot != null)
                {
                    var elapsed = DateTime.Now.ToUniversalTime() - snapshot.Timestamp;
                    snapshot.Duration.Value = (long) elapsed.TotalSeconds;
                }
            }
        }

        /// <summary>
        /// While a snapshot downloads, the entry shows Receiving and the process Backuping; nothing
        /// changes if either entry is missing.
        /// </summary>
        private void OnSnapshotDownloadStarted(IMeasureCoreHostProfile core)
        {
            myLogger.Info($"++Controller++: Firing an event {nameof(OnSnapshotDownloadStarted)} (state={core.MeasureState.Value}) " +
                          $"for core {core.ProfileeProcessInfo.Executable}");
            var lastSnapshot = GetSnapshot(core.ProfileeProcessInfo.ProcessId);
            var process = GetProcess(core.ProfileeProcessInfo.ProcessId);

            if (lastSnapshot == null || process == null) return;

            myDispatcher.Queue(() =>
            {
                lastSnapshot.Status.Value = RdControllerSnapshotStatus.Receiving;
                process.Status.Value = RdControllerProcessStatus.Backuping;
            });
        }

        private void OnSnapshotDownloadProgress([NotNull] IMeasureCoreHostProfile core, [NotNull] IProgressStatus status)
        {
            myLogger.Info(
                $"--Controller--: Firing an event {nameof(OnSnapshotDownloadProgress)} (state={core.MeasureState.Value}) for core {core.ProfileeProcessInfo.Executable}");
            var lastSnapshot = GetSnapshot(core.ProfileeProcessInfo.ProcessId);
            if (lastSnapshot != null)
            {
                myDispatcher.Queue(() =>
                {
                    // The progress value is scaled by 100 and truncated, so 0.456 becomes 45.
                    lastSnapshot.Progress.Value = new JetBrains.Rider.Model.Progress(status.OperationName,
                        (int) (status.Progress * 100));
                });
            }
        }

        private void OnSnapshotDownloadFinished(IMeasureCoreHostProfile core)
        {
            myLogger.Info($"--Controller--: Firing an event {nameof(OnSnapshotDownloadFinished)} (state={core.MeasureState.Value}) " +
                          $"for core {core.ProfileeProcessInfo.Executable}");
            var lastSnapshot = GetSnapshot(core.ProfileeProcessInfo.ProcessId);
            var process = GetProcess(core.ProfileeProcessInfo.ProcessId);
            if (lastSnapshot != null && process != null)
            {
                // The core's state is read when the event fires, not when the queued update runs.
                var isProcessActive = core.MeasureState.Value == MeasureCoreHostProfileStates.ApplicationActive;
                myDispatcher.Queue(() =>
                {
                    // After the download the entry returns to Pending; it is completed only when
                    // the SnapshotDone event arrives.
                    lastSnapshot.Status.Value = RdControllerSnapshotStatus.Pending;
                    process.Status.Value = isProcessActive
                        ? RdControllerProcessStatus.Profiling
                        : RdControllerProcessStatus.Running;
                });
            }
        }

        [CanBeNull]
        private RdControllerProcess GetProcess(int pid)
        {
            // Returns the first process with the pid, or null.
            return mySession.SessionProcesses.FirstOrDefault(p => p.Pid == pid);
        }

        [CanBeNull]
        private RdControllerSnapshot GetSnapshot(int pid)
        {
            // Entries are appended in order, so the last match is the newest snapshot for the pid;
            // returns null if there is none.
            return mySession.SessionSnapshots.LastOrDefault(item => item.Pid == pid);
        }
    }
}
