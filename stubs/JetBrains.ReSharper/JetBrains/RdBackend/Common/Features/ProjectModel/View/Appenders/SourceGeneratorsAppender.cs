// Stands in for the IDE's appender of generated files to the solution explorer: keeps the generated file nodes it shows.
using System.Collections.Concurrent;
using System.Collections.Generic;
using JetBrains.Application.Parts;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Psi.Modules;
using JetBrains.ReSharper.Psi.SourceGenerators;
using JetBrains.Util;

namespace JetBrains.RdBackend.Common.Features.ProjectModel.View.Appenders;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class SourceGeneratorsAppender
{
  private readonly ConcurrentDictionary<VirtualFileSystemPath, ISourceGeneratorOutputFile> myNodes = new();

  /// <summary>The generated files shown under their projects.</summary>
  public ICollection<ISourceGeneratorOutputFile> Nodes => myNodes.Values;

  public void ProcessPsiSourceFileChange(ISourceGeneratorOutputFile file, PsiModuleChange.ChangeType changeType)
  {
    if (changeType == PsiModuleChange.ChangeType.Removed) myNodes.TryRemove(file.Location, out _);
    else myNodes[file.Location] = file;
  }
}
