// Stands in for the IDE's project in a solution; what a project does not say (its file, frameworks, analyzers, references, outputs) is empty.
using System;
using System.Collections.Generic;
using JetBrains.Util;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.ProjectModel;

public interface IProject
{
  string Name { get; }

  Guid Guid { get; }

  VirtualFileSystemPath? ProjectFileLocation => null;

  IReadOnlyList<TargetFrameworkId> TargetFrameworkIds => Array.Empty<TargetFrameworkId>();

  IEnumerable<ProjectAnalyzerReference> GetAnalyzerReferences(TargetFrameworkId targetFrameworkId) => Array.Empty<ProjectAnalyzerReference>();

  VirtualFileSystemPath? GetOutputFilePath(TargetFrameworkId targetFrameworkId) => null;

  IEnumerable<Model2.References.IProjectToModuleReference> GetModuleReferences(TargetFrameworkId targetFrameworkId) => [];

  /// <summary>The id that names the project across sessions.</summary>
  string GetPersistentID() => Guid.ToString();
}
