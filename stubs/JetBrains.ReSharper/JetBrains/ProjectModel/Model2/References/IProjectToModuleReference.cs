// Stands in for the IDE's reference of a project to a module (an assembly or another project).
namespace JetBrains.ProjectModel.Model2.References;

public interface IProjectToModuleReference
{
  IProject? GetProject();
}
