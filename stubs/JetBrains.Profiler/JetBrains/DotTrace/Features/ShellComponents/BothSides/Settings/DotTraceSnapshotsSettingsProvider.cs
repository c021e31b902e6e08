// Stands in for the profiler libraries' snapshot storage settings, held in memory with the defaults below.
using System.IO;
using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.Util;

namespace JetBrains.DotTrace.Features.ShellComponents.BothSides.Settings;

[ShellComponent]
public class DotTraceSnapshotsSettingsProvider : IDotTraceSnapshotsSettingsProvider
{
  public DotTraceSnapshotsSettingsProvider()
  {
    SnapshotsStoragePath.Value = FileSystemPath.Parse(Path.Combine(Path.GetTempPath(), "dotTrace-snapshots"));
    IsAutoCleanupByDateEnabled.Value = true;
    CleanupByDateThreshold.Value = 7;
    IsAutoCleanupBySizeEnabled.Value = false;
    CleanupBySizeThreshold.Value = 10;
  }

  public IProperty<FileSystemPath> SnapshotsStoragePath { get; } = new Property<FileSystemPath>();
  public IProperty<bool> IsAutoCleanupByDateEnabled { get; } = new Property<bool>();
  public IProperty<int> CleanupByDateThreshold { get; } = new Property<int>();
  public IProperty<bool> IsAutoCleanupBySizeEnabled { get; } = new Property<bool>();
  public IProperty<int> CleanupBySizeThreshold { get; } = new Property<int>();
}
