/*
 * Exposes the solution's live snapshots as an observable list, with a call that initializes them
 * when needed.
 */
using JetBrains.Common.SnapshotManagement;
using JetBrains.DataFlow;

namespace JetBrains.DotTrace.Ide.Core.Common.Interfaces
{
  public interface ISolutionSessionsProvider
  {
    IListEvents<ILiveRecentSnapshot> Snapshots { get; }
    void InitializeSnapshotsIfNeeded();
  }
}
