// Stands in for the coverage engine's helper that offers continuous testing at first use; nothing is offered here.
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting;

[SolutionComponent]
public class ContinuousTestingStartAssistant
{
}
