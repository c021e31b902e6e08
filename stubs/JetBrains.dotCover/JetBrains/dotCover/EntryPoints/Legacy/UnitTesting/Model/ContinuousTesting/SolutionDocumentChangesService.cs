// Stands in for the coverage engine's tracker of changed documents between runs.
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting;

[SolutionComponent]
public class SolutionDocumentChangesService
{
}
