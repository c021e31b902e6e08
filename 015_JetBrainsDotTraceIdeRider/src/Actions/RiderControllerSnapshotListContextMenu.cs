namespace JetBrains.DotTrace.Ide.Rider.Actions
{
  /// <summary>
  /// The context menu of the running session's snapshot list. The frontend asks for it by its action id and builds its items;
  /// the actions act on the snapshots the controller's data rules resolve from the selected rows.
  /// </summary>
  public class RiderControllerSnapshotListContextMenu
  {
  }
}
