// Stands in for the IDE's solution-level Roslyn settings: the severity chosen for each diagnostic id, with a signal when one is set.
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.ProjectModel;
using JetBrains.Roslyn.Host.Core.Severity;

namespace JetBrains.Roslyn.Host.Integration.Settings;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynSettingsServiceSolutionLevel : RoslynSettingsService
{
  public override void SetCustomSeverity(string diagnosticId, RoslynCustomSeverity severity)
  {
    base.SetCustomSeverity(diagnosticId, severity);
    SeveritySet.Fire(diagnosticId);
  }

  /// <summary>Fires the diagnostic id whose severity was set.</summary>
  public ISignal<string> SeveritySet { get; } = new Signal<string>();
}
