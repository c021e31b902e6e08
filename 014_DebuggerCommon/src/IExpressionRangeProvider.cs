using System.Collections.Generic;

namespace Debugger.Common
{
  /// <summary>
  /// The debugger host's source of expression ranges in a document (the IDE parses the code). The program that
  /// loads the engine hands it into each session. A host that reads no source answers none.
  /// </summary>
  public interface IExpressionRangeProvider
  {
    /// <summary>The calls in the document's range, in source order; null when the host has none.</summary>
    IReadOnlyList<CallSiteExpressionInfo> GetExpressionListForRange(string path, int startLine, int startColumn, int endLine, int endColumn) => null;
  }
}
