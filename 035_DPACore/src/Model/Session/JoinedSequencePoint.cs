/*
 * Pairs a document index with its source positions and formats both for display.
 */
using System;

namespace DPA.Core.Model.Session
{
  /// <summary>
  /// Synthesized equality compares the array by reference, not element by element.
  /// </summary>
  public readonly record struct JoinedSequencePoint(int DocumentIndex, DocumentPosition[] DocumentPositions)
  {
    public override string ToString() =>
      $"{nameof(DocumentIndex)}: {DocumentIndex}, " +
      $"{nameof(DocumentPositions)}: {DocumentPositionsToString()}";

    public string DocumentPositionsToString()
    {
      if (DocumentPositions != null)
      {
        return String.Join(",", DocumentPositions);
      }

      return "null";
    }
  }
}
