/*
 * Sync state of the Roslyn worker, published through SyncStatus.
 */
namespace JetBrains.Rider.Model
{
  public enum RoslynWorkerSyncStatus
  {
    Created,
    Syncing,
    WaitingForResults,
    Failed
  }
}
