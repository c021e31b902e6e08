// Stands in for the IDE's lookup of the assemblies a project references in a target framework.
using System.Linq;
using JetBrains.Metadata.Utils;
using JetBrains.ProjectModel.Model2.References;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.ProjectModel;

public static class ReferencedAssembliesService
{
  /// <summary>Whether the project references, in the framework, an assembly of the name's simple name.</summary>
  public static bool IsProjectReferencingAssemblyByName(IProject project, TargetFrameworkId targetFrameworkId, AssemblyNameInfo assemblyName,
    out IProjectToAssemblyReference? reference)
  {
    reference = project.GetModuleReferences(targetFrameworkId).OfType<IProjectToAssemblyReference>()
      .FirstOrDefault(r => r.ReferenceTarget.AssemblyName.Name == assemblyName.Name);
    return reference != null;
  }
}
