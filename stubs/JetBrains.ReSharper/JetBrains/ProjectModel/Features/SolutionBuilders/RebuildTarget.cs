// Stands in for the IDE's build session target that rebuilds.

namespace JetBrains.ProjectModel.Features.SolutionBuilders;

public sealed class RebuildTarget
{
}
