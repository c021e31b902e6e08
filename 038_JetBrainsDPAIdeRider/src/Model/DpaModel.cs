using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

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
  }
}
