// Stands in for the worker library's access to the generated files' contents.
using System;
using System.Collections.Generic;
using JetBrains.Util;

namespace JetBrains.Roslyn.Host.Integration.SourceGenerators;

public interface IRoslynGeneratedFilesFacade
{
  /// <summary>Writes the content of a generated file where the IDE reads it and reports the written path.</summary>
  void UpdateContent(Guid roslynProjectId, string fileName, string content, int codePage, ICollection<VirtualFileSystemPath> openedDocuments, Action<VirtualFileSystemPath> onWrite);
}
