// Stands in for the worker library's receiver of generated files: hands each file the worker reports to the IDE's generated file manager.
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Psi.SourceGenerators;
using JetBrains.Roslyn.Host.ExternalProcess;
using JetBrains.Roslyn.Host.Integration.Monitor;
using JetBrains.Roslyn.Host.Models;
using JetBrains.Util;

namespace JetBrains.Roslyn.Host.Integration.SourceGenerators;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynSourceGeneratedFilesListener
{
  public RoslynSourceGeneratedFilesListener(Lifetime lifetime, RoslynExternalProcessManager processManager, RoslynSourceGeneratedFileManager fileManager,
    RoslynSourceGeneratorMonitor monitor)
  {
    processManager.Model.View(lifetime, (modelLifetime, model) => model?.SourceGeneratedFiles.Advise(modelLifetime, generated =>
    {
      monitor.SetStatus(RoslynSourceGeneratorMonitor.Status.Running);
      var file = new OutputFile(RoslynGeneratedFilesFacade.PathOf(generated.ProjectId, generated.FileName));
      switch (generated.Kind)
      {
        case RdSourceGeneratedFileKind.Added:
          fileManager.OnFileAdded(file, generated.ProjectId, generated.DocumentId, generated.FileName, generated.Content, generated.CodePage);
          break;
        case RdSourceGeneratedFileKind.Modified:
          fileManager.OnFileModified(file, generated.ProjectId, generated.DocumentId, generated.FileName, generated.Content, generated.CodePage);
          break;
        default:
          fileManager.OnFileRemoved(file, generated.ProjectId, generated.DocumentId, generated.FileName);
          break;
      }
      monitor.SetStatus(RoslynSourceGeneratorMonitor.Status.None);
    }));
  }

  private sealed record OutputFile(VirtualFileSystemPath Location) : ISourceGeneratorOutputFile;
}
