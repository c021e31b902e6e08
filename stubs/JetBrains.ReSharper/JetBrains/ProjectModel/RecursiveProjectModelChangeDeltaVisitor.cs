// Stands in for the IDE's walk over a project model change and all changes below it: reference changes to one handler, the others to the second.
using System;

namespace JetBrains.ProjectModel;

public class RecursiveProjectModelChangeDeltaVisitor
{
  private readonly Action<ProjectModelChange> myVisitReference;
  private readonly Action<ProjectModelChange> myVisitItem;

  public RecursiveProjectModelChangeDeltaVisitor(Action<ProjectModelChange> visitReference, Action<ProjectModelChange> visitItem)
  {
    myVisitReference = visitReference;
    myVisitItem = visitItem;
  }

  public void Visit(ProjectModelChange change)
  {
    if (change is ProjectReferenceChange) myVisitReference(change);
    else myVisitItem(change);
    foreach (var child in change.Children) Visit(child);
  }
}
