// Stands in for the coverage engine's input of a covered run: where a statement is, and how often each test ran it.
using System.Collections.Generic;

namespace JetBrains.dotCover.Workspace;

public sealed record LineHits(string Assembly, string Type, string Method, string File, int Line, IReadOnlyDictionary<string, int> TestHits)
{
  public bool IsCovered => TestHits.Count > 0;
}
