using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Rd.Base;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The profiler's protocol model of the running profiling session, shared with the IDE frontend: the profiled
  /// processes and their snapshots, the commands the frontend sends, and what it may offer.
  /// </summary>
  public class DotTraceActiveSession : RdExtBase
  {
    public DotTraceActiveSession(string message, string snapshotsId, string snapshotContextMenuActionId, ConfigurationView configuration)
    {
      Message = message;
      SnapshotsId = snapshotsId;
      SnapshotContextMenuActionId = snapshotContextMenuActionId;
      Configuration = configuration;
    }

    /// <summary>Tells how the session was started (profiling API, unit tests).</summary>
    public string Message { get; }

    /// <summary>The id under which the session's snapshot list asks for its data rules.</summary>
    public string SnapshotsId { get; }

    public string SnapshotContextMenuActionId { get; }

    public ConfigurationView Configuration { get; }

    public IViewableProperty<string> WaitingForText { get; } = new ViewableProperty<string>("");

    public IViewableList<RdControllerProcess> SessionProcesses { get; } = new ViewableList<RdControllerProcess>();

    public IViewableList<RdControllerSnapshot> SessionSnapshots { get; } = new ViewableList<RdControllerSnapshot>();

    public IViewableList<RdDotTraceMessage> ErrorMessages { get; } = new ViewableList<RdDotTraceMessage>();

    public IViewableProperty<bool> IsKillPossible { get; } = new ViewableProperty<bool>(false);

    public IViewableProperty<bool> IsDetachAvailable { get; } = new ViewableProperty<bool>(false);

    public IViewableProperty<bool> IsDetachPossible { get; } = new ViewableProperty<bool>(false);

    public IViewableProperty<bool> IsUnderAPI { get; } = new ViewableProperty<bool>(false);

    public IViewableProperty<bool> SessionIsFinished { get; } = new ViewableProperty<bool>(false);

    /// <summary>A command for one profiled process, sent by the frontend.</summary>
    public ISignal<ProfilerProcessCommand> CoreCommand { get; } = new Signal<ProfilerProcessCommand>();

    /// <summary>A command for every process of the session, sent by the frontend.</summary>
    public ISignal<ProfilerCoreCommand> SessionCommand { get; } = new Signal<ProfilerCoreCommand>();

    /// <summary>Asked by the frontend to end the session.</summary>
    public RdCall<Unit, Unit> TerminateSession { get; } = new RdCall<Unit, Unit>(null, null, null, null);
  }
}
