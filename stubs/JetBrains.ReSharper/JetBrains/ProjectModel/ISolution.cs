// Stands in for the IDE's open solution.

namespace JetBrains.ProjectModel;

public interface ISolution
{
}
