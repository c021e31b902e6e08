using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Rd.Base;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The profiler's protocol model of one solution, shared with the IDE frontend: the tool window's state and the
  /// controls the backend builds for it.
  /// </summary>
  public class DotTraceHost : RdExtBase
  {
    /// <summary>Set by the frontend while the profiler's tool window is shown.</summary>
    public IViewableProperty<bool> IsToolWindowVisible { get; } = new ViewableProperty<bool>(false);

    /// <summary>The disk-usage toolbar of the snapshot list; null while the tool window is hidden.</summary>
    public IViewableProperty<BeControl> DiskManagementToolbar { get; } = new ViewableProperty<BeControl>();

    /// <summary>The snapshot list of the tool window.</summary>
    public IViewableProperty<SnapshotsView> SnapshotsView { get; } = new ViewableProperty<SnapshotsView>();

    /// <summary>Whether the frontend shows the disk tab, and the tab's content while it does.</summary>
    public IViewableProperty<bool> DiskManagementTabIsEnabled { get; } = new ViewableProperty<bool>(false);

    public IViewableProperty<BeControl> DiskManagementTab { get; } = new ViewableProperty<BeControl>();

    /// <summary>The running profiling session; null while none runs.</summary>
    public IViewableProperty<DotTraceActiveSession> ActiveSession { get; } = new ViewableProperty<DotTraceActiveSession>();

    /// <summary>Set by the frontend to keep new profiling sessions from starting.</summary>
    public IViewableProperty<bool> DisableProfiling { get; } = new ViewableProperty<bool>(false);

    /// <summary>Fired when the backend asks the frontend to show the tool window (true: and focus it).</summary>
    public ISignal<bool> ToolWindowActivation { get; } = new Signal<bool>();

    /// <summary>The snapshots open in the tool window's tabs, in tab order.</summary>
    public IViewableList<OpenedSnapshot> OpenedSnapshots { get; } = new ViewableList<OpenedSnapshot>();

    /// <summary>The path of the selected snapshot tab; null when no tab is selected. Set by either side.</summary>
    public IViewableProperty<string> OpenedSnapshotPath { get; } = new ViewableProperty<string>();

    /// <summary>Asked by the frontend to open a snapshot file in a tab.</summary>
    public RdCall<OpenSnapshotArgs, Unit> OpenSnapshot { get; } = new RdCall<OpenSnapshotArgs, Unit>(null, null, null, null);

    /// <summary>Fired by the frontend when the user closes the tab of the snapshot with this path.</summary>
    public ISignal<string> CloseSnapshotByPathRequest { get; } = new Signal<string>();

    public void ActivateToolWindow(bool focus) => ToolWindowActivation.Fire(focus);
  }

  /// <summary>
  /// One profiler model per solution, under this key.
  /// </summary>
  public static class SolutionDotTraceHostEx
  {
    public static DotTraceHost GetDotTraceHost(this Solution solution) =>
      solution.GetOrCreateExtension("dotTraceHost", () => new DotTraceHost());
  }
}
