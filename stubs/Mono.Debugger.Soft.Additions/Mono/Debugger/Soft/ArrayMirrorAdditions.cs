// Addition to the soft debugger client library's ArrayMirror: all lengths and lower bounds at once, and elements by their indices in every dimension.
using System.Linq;

namespace Mono.Debugger.Soft
{
  public static class ArrayMirrorAdditions
  {
    public static int[] GetLengths(this ArrayMirror array) => Enumerable.Range(0, array.Rank).Select(array.GetLength).ToArray();

    public static int[] GetLowerBounds(this ArrayMirror array) => Enumerable.Range(0, array.Rank).Select(array.GetLowerBound).ToArray();

    public static Value GetElement(this ArrayMirror array, int[] indices) => array[FlatIndex(array, indices)];

    public static void SetElement(this ArrayMirror array, int[] indices, Value value) => array[FlatIndex(array, indices)] = value;

    /// <summary>The runtime keeps the elements in row-major order; each index counts from its dimension's lower bound.</summary>
    private static int FlatIndex(ArrayMirror array, int[] indices)
    {
      var flat = 0;
      for (var dimension = 0; dimension < array.Rank; dimension++)
        flat = flat * array.GetLength(dimension) + indices[dimension] - array.GetLowerBound(dimension);
      return flat;
    }
  }
}
