using System;

namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The protocol model of one row of the snapshot list: copies of the snapshot's values, and the texts the frontend shows.
  /// </summary>
  public class DotTraceSnapshotListItem
  {
    public DotTraceSnapshotListItem(string id, string recentSnapshotId, DateTime date, string dateText, string indexFilePath, IconModel icon,
      string application, string snapshotType, long size, string sizeText, bool isTemporary, bool fileDoesNotExist)
    {
      Id = id;
      RecentSnapshotId = recentSnapshotId;
      Date = date;
      DateText = dateText;
      IndexFilePath = indexFilePath;
      Icon = icon;
      Application = application;
      SnapshotType = snapshotType;
      Size = size;
      SizeText = sizeText;
      IsTemporary = isTemporary;
      FileDoesNotExist = fileDoesNotExist;
    }

    /// <summary>The id the frontend sends back for the row's snapshot.</summary>
    public string Id { get; }
    public string RecentSnapshotId { get; }
    public DateTime Date { get; }
    public string DateText { get; }
    public string IndexFilePath { get; }
    public IconModel Icon { get; }
    public string Application { get; }
    public string SnapshotType { get; }
    public long Size { get; }
    public string SizeText { get; }
    public bool IsTemporary { get; }
    public bool FileDoesNotExist { get; }
  }
}
