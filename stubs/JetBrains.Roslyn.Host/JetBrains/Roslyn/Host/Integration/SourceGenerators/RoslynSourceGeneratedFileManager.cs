// Stands in for the worker library's manager of source-generated files: keeps the files the worker reported; the IDE's subclass reacts to each change and to each write.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using JetBrains.ReSharper.Psi.SourceGenerators;
using JetBrains.Roslyn.Host.Facade;
using JetBrains.Util;

namespace JetBrains.Roslyn.Host.Integration.SourceGenerators;

public abstract class RoslynSourceGeneratedFileManager
{
  private readonly ConcurrentDictionary<Guid, ISourceGeneratorOutputFile> myFiles = new();

  protected RoslynSourceGeneratedFileManager(ILogger logger, IRoslynFacade roslynFacade)
  {
  }

  /// <summary>The generated files by their document id.</summary>
  public IReadOnlyDictionary<Guid, ISourceGeneratorOutputFile> Files => myFiles;

  /// <summary>Called after the content of a generated file was written where the IDE reads it.</summary>
  protected abstract void OnFileWrite(VirtualFileSystemPath path);

  public virtual void OnFileAdded(ISourceGeneratorOutputFile file, Guid roslynProjectId, Guid documentId, string fileName, string content, int codePage) =>
    myFiles[documentId] = file;

  public virtual void OnFileModified(ISourceGeneratorOutputFile file, Guid roslynProjectId, Guid documentId, string fileName, string content, int codePage) =>
    myFiles[documentId] = file;

  public virtual void OnFileRemoved(ISourceGeneratorOutputFile file, Guid roslynProjectId, Guid documentId, string fileName) =>
    myFiles.TryRemove(documentId, out _);
}
