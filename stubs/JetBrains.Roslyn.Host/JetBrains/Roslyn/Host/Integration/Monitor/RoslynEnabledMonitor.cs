// Stands in for the IDE's watch over whether Roslyn support is on: the setting, read once the worker has initialized.
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Roslyn.Host.Integration.Settings;

namespace JetBrains.Roslyn.Host.Integration.Monitor;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynEnabledMonitor
{
  public RoslynEnabledMonitor(Lifetime lifetime, RoslynEnabledInSettings settings, RoslynInitializedMonitor initializedMonitor)
  {
    settings.EnabledInSettings.Change.Advise(lifetime, _ => EnabledChanged.Fire(Unit.Instance));
    initializedMonitor.Initialized.WhenTrue(lifetime, _ => Initialized.Fire(Unit.Instance));
    mySettings = settings;
  }

  private readonly RoslynEnabledInSettings mySettings;

  public bool Enabled => mySettings.EnabledInSettings.Value;

  /// <summary>Why support is off, where something other than the setting turned it off.</summary>
  public string? Reason => null;

  public ISignal<Unit> EnabledChanged { get; } = new Signal<Unit>();

  public ISignal<Unit> Initialized { get; } = new Signal<Unit>();
}
