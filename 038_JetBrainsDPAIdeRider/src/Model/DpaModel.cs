using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// Between the backend and the IDE frontend for dynamic program analysis, one per solution: the status bar indicator,
  /// the tool window, whether the analysis is on, and the messages, stacks and help the frontend shows.
  /// </summary>
  [RdExt]
  public class DpaModel : RdExtReflectionBindableBase
  {
    public RdProperty<StatusBarInfo> StatusBarInfo { get; }

    public RdProperty<bool> IsToolWindowVisible { get; }

    /// <summary>The tool window's tabs (memory allocations, SQL, ASP.NET, thresholds), filled the first time it is shown.</summary>
    public IViewableProperty<BeControl> MemoryTab { get; } = new ViewableProperty<BeControl>();

    public IViewableProperty<BeControl> SqlTab { get; } = new ViewableProperty<BeControl>();

    public IViewableProperty<BeControl> AspTab { get; } = new ViewableProperty<BeControl>();

    public IViewableProperty<BeControl> ThresholdsTab { get; } = new ViewableProperty<BeControl>();

    public RdProperty<CollectorControllerMode> CollectorMode { get; }

    public RdProperty<global::DPA.Core.Settings.MonitoringStartMode> MonitoringStartMode { get; }

    public RdSignal<ToolWindowTab> ActivateToolWindow { get; }

    public RdProperty<bool> Enabled { get; }

    public RdSignal<bool> SetEnabled { get; }

    public RdProperty<bool> IsHighlightingsReady { get; }

    public RdProperty<bool> HighlightigsEnabled { get; }

    public RdSignal<string> ShowHelp { get; }

    public RdSignal<MessageBoxParams> ShowMessage { get; }

    public RdSignal<StacktraceRequest> ShowStacktrace { get; }

    public RdSignal<Unit> InstallEtwService { get; }

    public RdSignal<Unit> EtwServiceInstalled { get; }

    public RdSignal<Unit> RunEtwService { get; }

    public RdSignal<Unit> ShowInsufficientResourceEtwNotification { get; }

    /// <summary>The frontend's usage events, set once it has connected.</summary>
    public RdProperty<DpaStatistics> Statistics { get; }

    /// <summary>The frontend's soft-wrap icon for the stack trace views, when it sends one.</summary>
    public RdProperty<IconModel> ToggleSoftWrapIcon { get; }
  }
}
