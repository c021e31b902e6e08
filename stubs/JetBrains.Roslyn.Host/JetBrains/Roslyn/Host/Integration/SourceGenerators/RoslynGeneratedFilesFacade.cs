// Stands in for the worker library's generated files store: writes each generated file under a folder per project in the temp folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JetBrains.Application.Parts;
using JetBrains.ProjectModel;
using JetBrains.Util;

namespace JetBrains.Roslyn.Host.Integration.SourceGenerators;

[SolutionComponent(Instantiation.DemandAnyThreadSafe)]
public class RoslynGeneratedFilesFacade : IRoslynGeneratedFilesFacade
{
  public static VirtualFileSystemPath PathOf(Guid roslynProjectId, string fileName) =>
    new(FileSystemPath.Parse(Path.Combine(Path.GetTempPath(), "RoslynGenerated", roslynProjectId.ToString("N"), fileName)));

  public void UpdateContent(Guid roslynProjectId, string fileName, string content, int codePage, ICollection<VirtualFileSystemPath> openedDocuments, Action<VirtualFileSystemPath> onWrite)
  {
    var path = PathOf(roslynProjectId, fileName);
    Directory.CreateDirectory(Path.GetDirectoryName(path.FullPath)!);
    File.WriteAllText(path.FullPath, content, codePage == Encoding.UTF8.CodePage ? new UTF8Encoding(false) : Encoding.GetEncoding(codePage));
    onWrite(path);
  }
}
