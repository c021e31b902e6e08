// Stands in for the coverage engine's requests to bring the coverage browser forward.
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

[SolutionComponent]
public class SolutionCoverageBrowserActivator : ISolutionCoverageBrowserActivator
{
  public JetBrains.DataFlow.ISimpleSignal ActivationRequested { get; } = new JetBrains.DataFlow.SimpleSignal("ActivationRequested");
}
