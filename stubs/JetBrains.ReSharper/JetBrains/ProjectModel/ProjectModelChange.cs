// Stands in for the IDE's change of the project model: what item was added or removed, with the changes below it.
using System.Collections.Generic;

namespace JetBrains.ProjectModel;

public class ProjectModelChange
{
  public ProjectModelChange(object projectItem, bool isAdded, bool isRemoved, params ProjectModelChange[] children)
  {
    ProjectItem = projectItem;
    IsAdded = isAdded;
    IsRemoved = isRemoved;
    Children = children;
  }

  /// <summary>The project, file or reference that changed.</summary>
  public object ProjectItem { get; }

  public bool IsAdded { get; }

  public bool IsRemoved { get; }

  public IReadOnlyList<ProjectModelChange> Children { get; }

  public void Accept(RecursiveProjectModelChangeDeltaVisitor visitor) => visitor.Visit(this);
}
