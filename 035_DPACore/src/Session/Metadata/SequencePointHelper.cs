/*
 * Maps an IL offset, optionally together with the next instruction's offset, to the source
 * positions of a method's sequence points. A private search finds the first visible point at or
 * after the nearest point not above an offset. GetSequencePoint combines one or two such searches
 * into a JoinedSequencePoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Model.Session;
using JetBrains.Annotations;
using JetBrains.Util;
using SequencePoint = DPA.Core.Model.Session.SequencePoint;

namespace DPA.Core.Session.Metadata;

public static class SequencePointHelper
{
  /// <summary>
  /// The binary search needs the points sorted by IlOffset. From the index it finds, hidden points
  /// are skipped forward; the result is false for a null or empty array, or when no visible point
  /// follows.
  /// </summary>
  private static bool TryGetStartSequencePointIndex(SequencePoint[] sequencePoints, int ilOffset, out int index)
  {
    index = -1;
    if (sequencePoints == null || sequencePoints.IsEmpty())
    {
      return false;
    }

    var searchResult = BinarySearchUtil.BinarySearch(sequencePoints, ilOffset, (sp) => sp.IlOffset);
    index = searchResult.NearestIndexNotAboveTargetOrFirst;
    while (index < sequencePoints.Length)
    {
      if (!sequencePoints[index].IsHidden)
        return true;
      index++;
    }

    return false;
  }

  private class DocumentPositionComparer : IComparer<DocumentPosition>
  {
    public static readonly  DocumentPositionComparer Instance = new();

    public int Compare(DocumentPosition x, DocumentPosition y)
    {
      var startLineComparison = x.StartLine.CompareTo(y.StartLine);
      if (startLineComparison != 0) return startLineComparison;

      var startColumnComparison = x.StartColumn.CompareTo(y.StartColumn);
      if (startColumnComparison != 0) return startColumnComparison;

      var endLineComparison = x.EndLine.CompareTo(y.EndLine);
      if (endLineComparison != 0) return endLineComparison;

      return x.EndColumn.CompareTo(y.EndColumn);
    }
  }

  [CanBeNull]
  public static JoinedSequencePoint? GetSequencePoint(SequencePoint[]? sequencePoints, int ilOffset,
                                                      int? ilNextOffset, bool accurateNext)
  {
    // ilNextOffset - 1 is the last IL byte before the next instruction; with accurateNext, the
    // point covering it is returned alone unless it is the first point.
    if (accurateNext && ilNextOffset != null &&
        TryGetStartSequencePointIndex(sequencePoints, ilNextOffset.Value - 1, out var nextCursorSequencePointIndex) &&
        nextCursorSequencePointIndex > 0)
    {
      var sequencePoint = sequencePoints[nextCursorSequencePointIndex];
      return new JoinedSequencePoint(sequencePoint.DocumentIndex, sequencePoint.DocumentPositions);
    }

    if (!TryGetStartSequencePointIndex(sequencePoints, ilOffset, out var cursorSequencePointIndex))
    {
      return null;
    }

    if (ilNextOffset == null ||
        !TryGetStartSequencePointIndex(sequencePoints, ilNextOffset.Value - 1, out var nextSequencePointIndex))
    {
      var cursorSequencePoint = sequencePoints[cursorSequencePointIndex];
      return new JoinedSequencePoint(cursorSequencePoint.DocumentIndex, cursorSequencePoint.DocumentPositions);
    }

    // A next point at or before the cursor adds nothing, so the cursor point is used alone.
    if (nextSequencePointIndex <= cursorSequencePointIndex)
    {
      var cursorSequencePoint = sequencePoints[cursorSequencePointIndex];
      return new JoinedSequencePoint(cursorSequencePoint.DocumentIndex, cursorSequencePoint.DocumentPositions);
    }

    // Example: points at IL 0, 5 and 12, with ilOffset 3 and ilNextOffset 13, give indexes 0 and
    // 2, so the positions of all three points are merged, ordered by their first position, with
    // duplicates dropped by Union.
    return new JoinedSequencePoint(sequencePoints[cursorSequencePointIndex].DocumentIndex,
                                   sequencePoints.Slice(cursorSequencePointIndex,
                                                        nextSequencePointIndex - cursorSequencePointIndex + 1)
                                     .Where(sp => !sp.DocumentPositions.IsEmpty())
                                     .OrderBy((sp) => sp.DocumentPositions[0], DocumentPositionComparer.Instance)
                                     .Select(a => (IEnumerable<DocumentPosition>) a.DocumentPositions)
                                     .Aggregate(static (l, r) => l.Union(r)).ToArray());
  }

}
