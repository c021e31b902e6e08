using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.DotTrace.Ide;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The protocol model of the snapshot list in the tool window: its rows, the frontend's sort order and the row order
  /// the backend works out for it, and the filter by the solution.
  /// </summary>
  public class SnapshotsView
  {
    public SnapshotsView(string id, string contextMenuActionId)
    {
      Id = id;
      ContextMenuActionId = contextMenuActionId;
    }

    /// <summary>The id under which actions on the list get its selected rows.</summary>
    public string Id { get; }

    public string ContextMenuActionId { get; }

    public IViewableProperty<bool> FilterBySolution { get; } = new ViewableProperty<bool>(false);

    public IViewableList<DotTraceSnapshotListItem> Items { get; } = new ViewableList<DotTraceSnapshotListItem>();

    public IViewableProperty<SortKey[]> SortKeys { get; } = new ViewableProperty<SortKey[]>(new SortKey[0]);

    /// <summary>For each row shown, top to bottom, the index of its item in <see cref="Items"/>.</summary>
    public IViewableProperty<int[]> ViewToModelMap { get; } = new ViewableProperty<int[]>(new int[0]);
  }

  public static class SortKeyEx
  {
    /// <summary>
    /// The rows' order: by the pre-comparer first, then by each sort key's column comparer in turn, descending where
    /// asked; equal rows keep their order in the list.
    /// </summary>
    public static int[] BuildViewToModelMap<T>(this IList<T> items, SortKey[] sortKeys, IComparer<T>[] columnComparers, IComparer<T> preComparer)
    {
      var indices = new List<int>();
      for (var i = 0; i < items.Count; i++) indices.Add(i);
      int Compare(int x, int y)
      {
        var result = preComparer.Compare(items[x], items[y]);
        foreach (var key in sortKeys)
        {
          if (result != 0) break;
          result = columnComparers[key.ColumnIndex].Compare(items[x], items[y]);
          if (key.Order == OrderBy.Desc) result = -result;
        }
        return result != 0 ? result : x.CompareTo(y);
      }
      indices.Sort(Compare);
      return indices.ToArray();
    }
  }
}
