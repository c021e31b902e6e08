// Stands in for the coverage engine's input of a covered run: where a statement is, and how often each test ran it.
using System.Collections.Generic;
using JetBrains.DocumentModel;

namespace JetBrains.dotCover.Workspace;

public sealed record LineHits(string Assembly, string Type, string Method, string File, int Line, IReadOnlyDictionary<string, int> TestHits)
{
  public bool IsCovered => TestHits.Count > 0;

  /// <summary>
  /// Whether the statement is one of the document's: the document's path ends with the statement's file, and the document has its line.
  /// </summary>
  public bool IsIn(IDocument document) =>
    ("/" + document.Moniker.Replace('\\', '/')).EndsWith("/" + File.Replace('\\', '/')) && Line <= document.Lines.Length;
}
