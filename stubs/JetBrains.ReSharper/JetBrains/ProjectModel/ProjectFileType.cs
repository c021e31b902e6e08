// Stands in for the IDE's type of a project file (by its extension).

namespace JetBrains.ProjectModel;

public abstract class ProjectFileType
{
  protected ProjectFileType(string name) => Name = name;

  public string Name { get; }
}
