// Stands in for the IDE's lookup of the source files built from a document: those the solution's host registered.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Components;
using JetBrains.DocumentModel;
using JetBrains.ProjectModel;

namespace JetBrains.ReSharper.Psi;

public static class DocumentSourceFilesEx
{
  public static IEnumerable<IPsiSourceFile> GetPsiSourceFiles(this IDocument document, ISolution solution) =>
    (solution as ComponentContainer)?.GetComponents<IPsiSourceFile>().Where(file => file.Document == document) ?? [];
}
