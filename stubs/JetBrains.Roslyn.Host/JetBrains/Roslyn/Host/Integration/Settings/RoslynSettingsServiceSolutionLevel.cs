// Stands in for the IDE's solution-level Roslyn settings: the severity chosen for each diagnostic id.
using System.Collections.Generic;
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.ProjectModel;
using JetBrains.Roslyn.Host.Core.Severity;

namespace JetBrains.Roslyn.Host.Integration.Settings;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynSettingsServiceSolutionLevel : RoslynSettingsService
{
  private readonly Dictionary<string, RoslynCustomSeverity> mySeverities = new();

  public void SetCustomSeverity(string diagnosticId, RoslynCustomSeverity severity)
  {
    lock (mySeverities) mySeverities[diagnosticId] = severity;
    SeveritySet.Fire(diagnosticId);
  }

  /// <summary>Fires the diagnostic id whose severity was set.</summary>
  public ISignal<string> SeveritySet { get; } = new Signal<string>();

  public override RoslynCustomSeverity GetCustomSeverity(string diagnosticId)
  {
    lock (mySeverities) return mySeverities.TryGetValue(diagnosticId, out var severity) ? severity : RoslynCustomSeverity.Default;
  }
}
