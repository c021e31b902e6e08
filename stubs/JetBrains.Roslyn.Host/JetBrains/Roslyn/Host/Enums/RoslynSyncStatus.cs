// Stands in for how far the Roslyn worker has synced the solution.
namespace JetBrains.Roslyn.Host.Enums;

public enum RoslynSyncStatus
{
  Created,
  Syncing,
  WaitingForResults,
  Failed,
  Disabled
}
