/*
 * Converts between multi-dimensional array indices and a single row-major position, with the last
 * dimension varying fastest and per-dimension lower bounds taken into account.
 */
using System;
using System.Linq;

namespace Mono.Debugging.Backend.Values.ValueRoles
{
  public static class ArrayIndexUtil
  {
    /// <summary>
    /// Product of all dimension lengths; an empty array gives 1.
    /// </summary>
    public static int GetAbsoluteElementCount(int[] dimensions)
    {
      var totalLength = 1;
      for (var i = dimensions.Length - 1; i >= 0; i--)
      {
        var dimLength = dimensions[i];
        totalLength *= dimLength;
      }

      return totalLength;
    }

    /// <summary>
    /// Peels off one dimension at a time from the last, e.g. position 4 in dimensions [2,3] with
    /// bases [0,0]: 4 divided by 3 leaves 1, then 1 divided by 2 leaves 1, giving [1,1].
    /// </summary>
    public static int[] GetIndicesForAbsoluteIndex(int absoluteIndex, int[] dimensions, int[] baseIndices)
    {
      var absidx = absoluteIndex;
      var indicesToCreate = new int[dimensions.Length];

      for (var i = dimensions.Length - 1; i >= 0; i--)
      {
        var length = dimensions[i];
        absidx = Math.DivRem(absidx, length, out var index);
        indicesToCreate[i] = index + baseIndices[i];
      }

      return indicesToCreate;
    }

    /// <summary>
    /// Inverse of the method above: [1,1] in [2,3] gives (1*3)+1 = 4.
    /// </summary>
    public static int GetAbsoluteIndexForIndices(int[] indices, int[] dimensions, int[] baseIndices)
    {
      var absoluteIndex = 0;
      for (var i = 0; i < baseIndices.Length - 1; i++)
      {
        var n = indices[i] - baseIndices[i];
        absoluteIndex += n;
        absoluteIndex *= dimensions[i + 1];
      }

      var n1 = indices[indices.Length - 1] - baseIndices[indices.Length - 1];
      absoluteIndex += n1;

      return absoluteIndex;
    }

    /// <summary>
    /// Formats as an indexer, e.g. [1, 1].
    /// </summary>
    public static string RenderIndicesCSharp(int[] indices)
    {
      return "[" + string.Join(", ", indices) + "]";
    }
  }
}
