/*
 * Starts an elevation host through ProcessElevatorApi when constructed. It then uses that host to
 * launch the elevated collector executable and to point an optional logs collector at the
 * diagnostic log files. The constructor finds the controller and collector binaries, registers the
 * elevator's logs, creates the elevator API and turns any reported errors into exceptions.
 * Collector parameters are built once and reused by every RunCollector call. A host-stopped error
 * message from the constructor, RunCollector or TryCollectLogs flips IsAvailable to false, which
 * also forces HostIsRunning false. HostIsRunning turns true, and TryConnectToRunningInstance
 * returns a nonzero pid, only after TryRunCollectorAndConnectAsync has completed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.Etw;
using JetBrains.Etw.Param;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;
using DPA.Core.Util;

namespace DPA.Core.DataCollector.Etw;

/// <summary>
/// Owns one elevation host session, started in the constructor. IsAvailable starts true and turns
/// false when the host is reported stopped or the lifetime ends (HostIsRunning with it); nothing here sets it back to true.
/// </summary>
public class EtwCollectorHost : IEtwCollectorHost
{
    /// <summary>
    /// Errors are compared against this exact text; a match is how the code tells that the host
    /// process went away rather than some other failure.
    /// </summary>
    private const string NoHostErrorMessage = "Unable to perform the request: Elevation Host Controller was stopped";

    private static readonly ILogger ourLogger = Logger.GetLogger<EtwCollectorHost>();

    private readonly FileSystemPath myLogDir;
    private readonly ILogsCollector myLogsCollector;
    private readonly ProcessElevatorApi myProcessElevatorApi;
    private readonly FileSystemPath myCollectorProcessPath;
    private readonly List<ICollectorParam> myCollectorParams;

    public EtwCollectorHost(
        Lifetime lifetime,
        FileSystemPath logDir,
        ProcessElevatorApi.HostLaunchMode collectorHostMode = default,
        bool tryWaitHostExit = false,

        ILogsCollector logsCollector = null)
    {
        // Assigned before anything below that can fail, because ThrowExceptionOnErrors sets it to
        // false when the host is missing.
        IsAvailable = new Property<bool>("EtwCollectorHost.IsAvailable", value: true);
        // On lifetime end both flags drop, so observers see the host as gone even without a stop
        // report.
        lifetime.OnTermination(() => { IsAvailable.Value = false; myHostIsRunning.Value = false; });
        // A lost host runs no collector any more.
        IsAvailable.Change.Advise(lifetime, args => { if (!args.New) myHostIsRunning.Value = false; });

        myLogDir = logDir;
        myLogsCollector = logsCollector;

        // Full collector logging is requested only when trace logging is on; otherwise the mask
        // stays null and no LoggerMaskParam is added below.
        var loggerMask = ourLogger.IsEnabled(LoggingLevel.TRACE) ? EtwCollectorLogMask.LOG_ALL : (EtwCollectorLogMask?)null;
        ourLogger.Trace("Starting {0} with logmask: {1}", collectorHostMode, loggerMask);

        // The file list depends on the process and OS runtime; First throws if either the
        // controller or the collector entry is absent.
        var fileInfos = EtwFiles.GetDpaFiles(JetRuntimeId.ProcessRuntimeId, JetRuntimeId.OSRuntimeId);
        var errors = new List<(string Message, uint Code)>();

        var controllerFile = fileInfos.First(fileInfo => fileInfo.marker == EtwFiles.Marker.CONTROLLER);
        var collectorFile = fileInfos.First(fileInfo => fileInfo.marker == EtwFiles.Marker.COLLECTOR);
        // Elevator log names carry this process id, so for pid 1234 the mask ends in *1234.log and
        // picks only this session's logs.
        if (!logDir.IsEmpty && logsCollector != null)
        {
            logsCollector.RegisterLogFilesByMask(new FilesByMask(logDir,
                $"JetBrains.Process.Elevator*{Process.GetCurrentProcess().Id}.log"));
        }

        // Errors reported through this callback are only collected here; they are checked and
        // thrown right after Create returns.
        myProcessElevatorApi = ProcessElevatorApi.Create(lifetime, (message,
            code) => { errors.Add((message, code)); }, isHost: true, collectorHostMode, ProcessElevatorApi.HostDeleteOptions.None, tryWaitHostExit, controllerFile.dir / controllerFile.relativePath, logDirectory: logDir);
        ThrowExceptionOnErrors(errors);

        myCollectorProcessPath = collectorFile.dir / collectorFile.relativePath;
        myCollectorParams = new List<ICollectorParam>();
        if (loggerMask.HasValue)
            myCollectorParams.Add(new LoggerMaskParam(loggerMask.Value));
        // The collector is given the directory its own binary lives in.
        myCollectorParams.Add(new BinDirParam(myCollectorProcessPath.Directory.FullPath));
    }

    /// <summary>
    /// Wraps every (message, code) pair into one AggregateException. If any pair carries the
    /// host-stopped message, it clears IsAvailable and throws NoHostException wrapping that
    /// aggregate instead. An empty list throws nothing.
    /// </summary>
    private void ThrowExceptionOnErrors(List<(string Message, uint Code)> errors)
    {
        if (errors.Any())
        {
            var exception = new AggregateException(errors.Select(error => new ApplicationException(error.ToString())));
            if (errors.Any(error => error.Message == NoHostErrorMessage))
            {
                IsAvailable.SetValue(false);
                throw new NoHostException(exception);
            }

            throw exception;
        }
    }

    public IProperty<bool> IsAvailable { get; private set; }

    /// <summary>
    /// Starts false; set true only after a collector has been launched, and cleared when
    /// IsAvailable drops or the lifetime ends.
    /// </summary>
    private readonly JetBrains.Collections.Viewable.ViewableProperty<bool> myHostIsRunning = new(false);
    private int myCollectorPid;

    public JetBrains.Collections.Viewable.IReadonlyProperty<bool> HostIsRunning => myHostIsRunning;

    /// <summary>
    /// Connects nothing: returns the pid stored by the last TryRunCollectorAndConnectAsync, or 0 if
    /// none has run.
    /// </summary>
    public int TryConnectToRunningInstance(Lifetime lifetime) => myCollectorPid;

    /// <summary>
    /// The elevator's connection to the collector it started is that collector's process id.
    /// </summary>
    public System.Threading.Tasks.Task<int> TryRunCollectorAndConnectAsync(Lifetime lifetime) => System.Threading.Tasks.Task.Run(() =>
    {
        // The elevator's connection string is parsed as the pid with a 60000 ms launch timeout; a
        // non-numeric value makes int.Parse throw before HostIsRunning is set.
        myCollectorPid = int.Parse(RunCollector(60000));
        myHostIsRunning.Value = true;
        return myCollectorPid;
    }, lifetime.ToCancellationToken());

    public string RunCollector(int timeout)
    {
        using (PerfStatCookie.MeasureScope("EtwCollectorHost.RunCollector"))
        {
            // Fails fast once the host is known to be gone, without calling the elevator.
            if (!IsAvailable.Value)
            {
                throw new NoHostException();
            }

            try
            {
                myProcessElevatorApi.ElevateProcess(myCollectorProcessPath,
                    EtwLaunchUtils.BuildCommandLine(myCollectorParams),
                    processDescription: "JetBrains DPA Collector",
                    errorDescription: "JetBrains DPA Collector",
                    timeoutMsec: timeout);
            }
            catch (Exception e)
            {
                // Same host-stopped check as in the constructor: clear availability (which also
                // clears HostIsRunning) and rethrow as NoHostException; other errors propagate
                // unchanged.
                if (e.Message == NoHostErrorMessage)
                {
                    IsAvailable.Value = false;
                    throw new NoHostException(e);
                }

                throw;
            }
            finally
            {
                // Runs whether or not elevation succeeded, so elevator logs are registered for
                // failed launches too.
                ourLogger.CatchWarn(() => CollectDiagFiles(myLogDir, myLogsCollector,
                    ProcessElevatorApi.DiagnosticFileSource.Unknown,
                    ProcessElevatorApi.DiagnosticFileType.Log));
            }
        }

        // Read after the elevation call, so it reflects that launch.
        return myProcessElevatorApi.Connection;
    }

    public void TryCollectLogs(int? collectorPid = null)
    {
        using (PerfStatCookie.MeasureScope("EtwCollectorHost.TryCollectLogs"))
            ourLogger.CatchWarn(() => 
            {
                // A stopped host is logged and skipped rather than thrown.
                if (!IsAvailable.Value)
                {
                    ourLogger.Warn("TryCollectLogs: Elevation Host Controller was stopped");
                    return;
                }

                try
                {
                    CollectHostDiagFiles(myProcessElevatorApi);
                }
                catch (Exception e)
                {
                    // Host-stopped is treated as final: availability is cleared and no retry is
                    // made.
                    if (e.Message == NoHostErrorMessage)
                    {
                        IsAvailable.Value = false;
                        ourLogger.Warn(e, "TryCollectLogs: Elevation Host Controller was stopped");
                        return;
                    }

                    ourLogger.Warn(e, "Receive logs failed, retry");
                    // Any other failure gets one retry through a temporary non-host elevator API
                    // that lives only for this using block; errors from creating it are thrown by
                    // ThrowExceptionOnErrors.
                    using (var lifetimeDef = Lifetime.Define("Etw logs collecting"))
                    {
                        var errors = new List<(string Message, uint Code)>();
                        var processElevatorApi = ProcessElevatorApi.Create(lifetimeDef.Lifetime, (message,
                            code) => { errors.Add((message, code)); }, isHost: false,
                            default(ProcessElevatorApi.HostLaunchMode),
                            ProcessElevatorApi.HostDeleteOptions.None, false, null, null, myLogDir);
                        ThrowExceptionOnErrors(errors);

                        CollectHostDiagFiles(processElevatorApi);
                    }
                }

                // Always registers the host's own logs; the collector's log and stat files are
                // added only when a collector pid is given.
                void CollectHostDiagFiles(ProcessElevatorApi processElevatorApi)
                {
                    CollectDiagFiles(processElevatorApi, myLogDir, logsCollector: myLogsCollector,
                        source: ProcessElevatorApi.DiagnosticFileSource.Unknown,
                        type: ProcessElevatorApi.DiagnosticFileType.Log);

                    if (collectorPid is { } notnullPid)
                    {
                        CollectDiagFiles(processElevatorApi, myLogDir, logsCollector: myLogsCollector,
                            source: ProcessElevatorApi.DiagnosticFileSource.Collector,
                            type: ProcessElevatorApi.DiagnosticFileType.Log, pid: (uint)notnullPid);
                        CollectDiagFiles(processElevatorApi, myLogDir, logsCollector: myLogsCollector,
                            source: ProcessElevatorApi.DiagnosticFileSource.Collector,
                            type: ProcessElevatorApi.DiagnosticFileType.Stat, pid: (uint)notnullPid);
                    }
                }
            });
    }

    /// <summary>
    /// Asks the elevator for the directory, file prefix and pid of the requested diagnostic files
    /// and registers a prefix*pid.log mask; nothing is registered when there is no logs collector
    /// or the directory is empty.
    /// </summary>
    private void CollectDiagFiles(ProcessElevatorApi processElevatorApi, FileSystemPath logDir, ILogsCollector logsCollector, ProcessElevatorApi.DiagnosticFileSource source, ProcessElevatorApi.DiagnosticFileType type, uint pid = 0,
        uint count = 1)
    {
        using (PerfStatCookie.MeasureScope($"{nameof(CollectDiagFiles)} for {source}, {type}"))
        {
            var dirInfo = processElevatorApi.GetHostDirectories(logDir, source, type, pid, count);
            if (logsCollector != null && dirInfo.Directory.IsNotEmpty)
            {
                logsCollector.RegisterLogFilesByMask(new FilesByMask(dirInfo.Directory,
                    $"{dirInfo.Prefix}*{dirInfo.Pid}.log"));
            }
        }
    }

    /// <summary>
    /// Shortcut that uses the elevator API owned by this host.
    /// </summary>
    private void CollectDiagFiles(FileSystemPath logDir, ILogsCollector logsCollector, ProcessElevatorApi.DiagnosticFileSource source, ProcessElevatorApi.DiagnosticFileType type, uint pid = 0,
        uint count = 1)
    {
        CollectDiagFiles(myProcessElevatorApi, logDir, logsCollector, source, type, pid, count);
    }
}
