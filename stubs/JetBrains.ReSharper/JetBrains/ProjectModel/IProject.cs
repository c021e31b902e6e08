// Stands in for the IDE's project in a solution.

namespace JetBrains.ProjectModel;

public interface IProject
{
  string Name { get; }
}
