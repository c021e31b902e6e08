// Stands in for the platform's array helpers: joining arrays, dropping nulls, flattening, sorting, and comparing arrays item by item.
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace JetBrains.Util;

public static class ArrayUtil
{
  public static T[] Add<T>(T[] first, T[] second) => first.Concat(second).ToArray();

  public static T[] WhereNotNull<T>(IEnumerable<T?> items) where T : class => items.Where(i => i != null).ToArray()!;

  public static bool StructuralEquals<T>(T[]? first, T[]? second) => ReferenceEquals(first, second) || first != null && second != null && first.SequenceEqual(second);

  public static T[] Flatten<T>(IEnumerable<IEnumerable<T>> items) => items.SelectMany(i => i).ToArray();

  /// <summary>Sorts in place, keeping the order of items that compare equal.</summary>
  public static void Sort<T>(T[] items, System.Comparison<T> comparison)
  {
    items.OrderBy(item => item, Comparer<T>.Create(comparison)).ToArray().CopyTo(items, 0);
  }

  public sealed class ArrayEqualityComparer<T> : IEqualityComparer<ImmutableArray<T>>
  {
    public static ArrayEqualityComparer<T> Default { get; } = new();

    public bool Equals(IReadOnlyList<T>? x, IReadOnlyList<T>? y) => ReferenceEquals(x, y) || x != null && y != null && x.SequenceEqual(y);

    public int GetHashCode(IReadOnlyList<T> items) => items.Aggregate(17, (hash, item) => hash * 31 + (item?.GetHashCode() ?? 0));

    /// <summary>Item by item with the items' default order; a shorter array that is a prefix of the other comes first.</summary>
    public int Compare(IReadOnlyList<T> x, IReadOnlyList<T> y)
    {
      for (var i = 0; i < x.Count && i < y.Count; i++)
      {
        var result = Comparer<T>.Default.Compare(x[i], y[i]);
        if (result != 0) return result;
      }
      return x.Count.CompareTo(y.Count);
    }

    public bool Equals(ImmutableArray<T> x, ImmutableArray<T> y) => x.SequenceEqual(y);

    public int GetHashCode(ImmutableArray<T> items) => GetHashCode((IReadOnlyList<T>)items);
  }
}
