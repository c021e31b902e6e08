/*
 * Builds a collector controller for either ETW or EventPipe tracing, picking the implementation
 * from the mode and giving both the same log directory. ETW controllers wrap a separate collector
 * host, and the second overload lets callers choose that host's launch mode and exit wait.
 * EventPipe controllers get only the log directory and logs collector. The log directory comes
 * from an environment variable, with the logger's own location as the fallback.
 */
using System;
using DPA.Core.DataCollector.Etw;
using DPA.Core.DataCollector.EventPipe;
using DPA.Core.Util;
using static JetBrains.Util.ProcessElevatorApi;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.DataCollector;

public static class CollectorControllerUtil {
  /// <summary>
  /// The ETW host is always elevated, and the call is timed inside a perf cookie scope. Only the
  /// ETW controller receives the timeout.
  /// </summary>
  public static ICollectorController CreateCollectorController(Lifetime lifetime, CollectorControllerMode collectorMode, int timeout = 60_000, ILogsCollector logsCollector = null) {
    using var cookie = PerfStatCookie.MeasureScope("CreateCollectorController");
    return collectorMode switch {
             CollectorControllerMode.ETW => new EtwCollectorController(lifetime, new EtwCollectorHost(lifetime, GetLogDirectory(), HostLaunchMode.AlwaysElevate, logsCollector: logsCollector), timeout),
             CollectorControllerMode.EventPipe => new EventPipeCollectorController(lifetime, GetLogDirectory(), logsCollector),
             _ => throw new ArgumentOutOfRangeException(nameof(collectorMode), collectorMode, null),
           };
  }

  /// <summary>
  /// The caller picks the host launch mode and whether to wait for host exit. The ETW timeout is
  /// fixed at 60 000 here.
  /// </summary>
  public static ICollectorController CreateCollectorController(Lifetime lifetime, CollectorControllerMode collectorMode,
                                                               HostLaunchMode launchMode, bool tryWaitHostExit, ILogsCollector logsCollector = null) {
    return collectorMode switch {
             CollectorControllerMode.ETW => new EtwCollectorController(lifetime, new EtwCollectorHost(lifetime, GetLogDirectory(), launchMode, tryWaitHostExit, logsCollector), 60_000),
             CollectorControllerMode.EventPipe => new EventPipeCollectorController(lifetime, GetLogDirectory(), logsCollector),
             _ => throw new ArgumentOutOfRangeException(nameof(collectorMode), collectorMode, null),
           };
  }

  public static FileSystemPath GetLogDirectory() {
    var logDirectory = FileSystemPath.TryParse(Environment.GetEnvironmentVariable("RESHARPER_HOST_LOG_DIR"));

    // When the variable gives an empty path, this uses the current log file's folder, or the
    // logger's folder path if there is no log file.
    if (logDirectory.IsEmpty) {
      logDirectory = Logger.LogFileName is { IsEmpty: false } logFileName ? logFileName.Parent : Logger.LogFolderPath;
    }

    return logDirectory;
  }
}
