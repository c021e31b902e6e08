using System.Collections.Generic;
using System.Linq;
using Debugger.Common.ManagedSymbols;

namespace Debugger.Common.Ranges
{
  public static class SequencePointsRangeEx
  {
    /// <summary>The span from the first visible sequence point's start to the last one's end; null when all are hidden.</summary>
    public static PositionSpan? GetMethodRange(this IEnumerable<IManagedSequencePoint> sequencePoints)
    {
      var visible = sequencePoints.Where(point => !point.IsHidden).ToList();
      if (visible.Count == 0) return null;
      var first = visible.OrderBy(point => point.StartLine).ThenBy(point => point.StartColumn).First();
      var last = visible.OrderBy(point => point.EndLine).ThenBy(point => point.EndColumn).Last();
      return new PositionSpan(first.StartLine, first.StartColumn, last.EndLine, last.EndColumn);
    }
  }
}
