/*
 * Exposes the backend side of an Rd extension as synchronized members the peer can observe: lists
 * of log files and file masks, enabled log categories, exception and launch signals, nested
 * solution and statistics models, and ETW controls. No constructor assigns these get-only
 * properties; the Rd reflection binding creates them.
 */
using DPA.Core.Model;
using DPA.Core.Util;
using JetBrains.Core;
using JetBrains.DPA;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Util;

namespace JetBrains.DPA.Protocol.Core
{
  [RdExt]
  public class DpaBackendModel : RdExtReflectionBindableBase, IDpaProtocolRoot
  {
    public RdList<FileSystemPath> LogFiles { get; }

    public RdList<FilesByMask> LogFilesByMask { get; }

    public RdProperty<string[]> EnabledLogCategories { get; }

    public RdSignal<ExceptionText> BackendException { get; }

    public RdSignal<DotTraceParameters> OpenDotTrace { get; }
    public RdProperty<bool> CanOpenDotTrace { get; }

    public RdProperty<DpaProtocolSolution> DpaSolution { get; }
    public RdProperty<DpaProtocolStatistics> Statistics { get; }
    public RdProperty<MonitoringProtocolStatistics> MonitoringStatistics { get; }

    public RdSignal<Unit> RunEtwService { get; }
    public RdSignal<Unit> ShowEtwHelp { get; }
    public RdProperty<bool> EtwHostIsRunning { get; }
  }
}
