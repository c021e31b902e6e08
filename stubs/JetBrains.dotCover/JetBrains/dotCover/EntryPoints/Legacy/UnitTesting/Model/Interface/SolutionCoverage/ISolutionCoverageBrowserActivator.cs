// Stands in for the coverage engine's requests to bring the coverage browser forward.
using JetBrains.Collections.Viewable;
using JetBrains.Core;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

public interface ISolutionCoverageBrowserActivator
{
  JetBrains.DataFlow.ISimpleSignal ActivationRequested { get; }
}
