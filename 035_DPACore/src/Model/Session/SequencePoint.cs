/*
 * Mutable record of one sequence point: document index, IL offset, hidden flag and source
 * positions, with a readable ToString.
 */
using System;

namespace DPA.Core.Model.Session
{
  public class SequencePoint
  {
    public int DocumentIndex;
    public int IlOffset;
    public bool IsHidden;
    public DocumentPosition[] DocumentPositions;

    public override string ToString() =>
      $"{nameof(DocumentIndex)}: {DocumentIndex}, " +
      $"{nameof(IlOffset)}: {IlOffset}, " +
      $"{nameof(IsHidden)}: {IsHidden}, " +
      $"{nameof(DocumentPositions)}: {DocumentPositionsToString()}";

    /// <summary>
    /// Joins positions with commas using each element's ToString, or returns "null" when the array
    /// is unset.
    /// </summary>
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
