// Stand-in for the platform's ordered binary tree map: a sorted list with floor/ceiling lookups and range walks.
using System.Collections.Generic;

namespace JetBrains.Util.Collections.JetBinaryTree
{
  public class JetBinaryTree<TKey, TData>
  {
    public delegate bool PairVisitor<TState>(ref TState state, TKey key, TData data);

    private readonly SortedList<TKey, TData> myItems = new SortedList<TKey, TData>();

    public int Count => myItems.Count;

    /// <summary>Adds or replaces the data under the key.</summary>
    public void Add(TKey key, TData data) => myItems[key] = data;

    public bool Remove(TKey key) => myItems.Remove(key);

    public void Clear() => myItems.Clear();

    /// <summary>Visits the pairs with keys between the bounds in key order, while the visitor returns true.</summary>
    public void IteratePairsInInterval<TState>(TKey from, TKey to, bool fromInclusive, bool toInclusive, ref TState state, PairVisitor<TState> visitor)
    {
      var comparer = myItems.Comparer;
      var keys = myItems.Keys;
      for (var i = LowerBound(from, !fromInclusive); i < keys.Count; i++)
      {
        var c = comparer.Compare(keys[i], to);
        if (c > 0 || (c == 0 && !toInclusive)) break;
        if (!visitor(ref state, keys[i], myItems.Values[i])) break;
      }
    }

    /// <summary>The data of the greatest key below the point (or equal to it when inclusive).</summary>
    public bool TryGetFloorData(TKey point, bool inclusive, out TData data)
    {
      var i = LowerBound(point, inclusive) - 1;
      data = i >= 0 ? myItems.Values[i] : default;
      return i >= 0;
    }

    /// <summary>The data of the least key above the point (or equal to it when inclusive).</summary>
    public bool TryGetCeilingData(TKey point, bool inclusive, out TData data)
    {
      var i = LowerBound(point, !inclusive);
      data = i < myItems.Count ? myItems.Values[i] : default;
      return i < myItems.Count;
    }

    /// <summary>Index of the first key not less than the point (greater than it when <paramref name="strict"/>).</summary>
    private int LowerBound(TKey point, bool strict)
    {
      int lo = 0, hi = myItems.Count;
      while (lo < hi)
      {
        var mid = (lo + hi) / 2;
        var c = myItems.Comparer.Compare(myItems.Keys[mid], point);
        if (c < 0 || (strict && c == 0)) lo = mid + 1;
        else hi = mid;
      }
      return lo;
    }
  }
}
