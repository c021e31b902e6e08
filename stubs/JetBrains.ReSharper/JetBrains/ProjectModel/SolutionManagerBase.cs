// Stands in for the IDE's manager of the open solution.

namespace JetBrains.ProjectModel;

public class SolutionManagerBase
{
}
