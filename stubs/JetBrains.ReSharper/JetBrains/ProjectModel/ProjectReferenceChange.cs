// Stands in for the IDE's change of a project's reference to a module (an assembly or a project).
using JetBrains.ProjectModel.Model2.References;

namespace JetBrains.ProjectModel;

public class ProjectReferenceChange : ProjectModelChange
{
  public ProjectReferenceChange(IProjectToModuleReference reference, bool isAdded, bool isRemoved) : base(reference, isAdded, isRemoved) =>
    ProjectToModuleReference = reference;

  public IProjectToModuleReference ProjectToModuleReference { get; }
}
