using JetBrains.Rider.Model.UIAutomation;

namespace JetBrains.DotTrace.Ide.Rider.Services.Snapshots
{
  /// <summary>
  /// A snapshot component that builds the view shown in the snapshot's tab.
  /// </summary>
  public interface IBeSnapshotBuilder
  {
    BeControl Data { get; }
  }
}
