namespace JetBrains.DotTrace.Ide
{
  /// <summary>
  /// One column of a list's sort order: the column's index among the list's columns, and the direction. The snapshot
  /// list names its columns.
  /// </summary>
  public class SortKey
  {
    /// <summary>The list's columns, in the order of the comparers the backend sorts them with.</summary>
    public enum Column
    {
      IsTemporary,
      Date,
      Application,
      SnapshotType,
      Size,
      FileDoesNotExist
    }

    public SortKey(int columnIndex, OrderBy order)
    {
      ColumnIndex = columnIndex;
      Order = order;
    }

    public SortKey(Column column, OrderBy order) : this((int) column, order)
    {
    }

    public int ColumnIndex { get; }
    public OrderBy Order { get; }
  }

  public enum OrderBy
  {
    Asc,
    Desc
  }
}
