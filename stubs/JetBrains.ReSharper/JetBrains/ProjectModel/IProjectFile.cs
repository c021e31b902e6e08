// Stands in for the IDE's file of a project.

namespace JetBrains.ProjectModel;

public interface IProjectFile : IProjectItem
{
}
