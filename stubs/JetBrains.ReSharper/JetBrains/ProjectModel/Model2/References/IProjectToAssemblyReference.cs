// Stands in for the IDE's reference of a project to an assembly.
namespace JetBrains.ProjectModel.Model2.References;

public interface IProjectToAssemblyReference : IProjectToModuleReference
{
  AssemblyReferenceTarget ReferenceTarget { get; }
}
