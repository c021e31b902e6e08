// Stands in for the profiler libraries' settings of the snapshot storage: its folder and its automatic cleanup.
using JetBrains.DataFlow;
using JetBrains.Util;

namespace JetBrains.DotTrace.Features.ShellComponents.BothSides.Settings;

public interface IDotTraceSnapshotsSettingsProvider
{
  IProperty<FileSystemPath> SnapshotsStoragePath { get; }
  IProperty<bool> IsAutoCleanupByDateEnabled { get; }
  // Days a temporary snapshot is kept.
  IProperty<int> CleanupByDateThreshold { get; }
  IProperty<bool> IsAutoCleanupBySizeEnabled { get; }
  // Gigabytes that the temporary snapshots may take together.
  IProperty<int> CleanupBySizeThreshold { get; }
}
