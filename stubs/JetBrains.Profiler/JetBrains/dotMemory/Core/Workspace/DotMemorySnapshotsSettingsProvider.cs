// Stands in for the memory profiler libraries' settings of where workspaces (snapshots) are kept, by default the host's Workspaces folder, and when old ones are deleted.
using JetBrains.Application;
using JetBrains.Application.BuildScript.Application;
using JetBrains.Application.Environment.Components;
using JetBrains.Application.Threading;
using JetBrains.Common.Util.Shell;
using JetBrains.DataFlow;
using JetBrains.dotMemory.Core.Settings;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.dotMemory.Core.Workspace;

public class DotMemorySnapshotsSettingsProvider
{
  public DotMemorySnapshotsSettingsProvider(Lifetime lifetime, DotMemoryProfilerProductSettings productSharedSettings, HostInfo hostInfo,
    ISettingsFactory settingsFactory, IThreading threading, IAnyProductSettingsLocation productLocation) =>
    SnapshotsStoragePath = new Property<FileSystemPath>("SnapshotsStoragePath",
      CompanyGlobalHostFolderLocations.GetHostFolder(hostInfo, HostFolderLifetime.AppLifetime) / "Workspaces");

  public IProperty<FileSystemPath> SnapshotsStoragePath { get; }

  public IProperty<bool> IsAutoCleanupByDateEnabled { get; } = new Property<bool>("IsAutoCleanupByDateEnabled", false);

  /// <summary>Workspaces older than this many days are deleted when the cleanup by date is on.</summary>
  public IProperty<int> CleanupByDateThreshold { get; } = new Property<int>("CleanupByDateThreshold", 30);

  public IProperty<bool> IsAutoCleanupBySizeEnabled { get; } = new Property<bool>("IsAutoCleanupBySizeEnabled", false);

  /// <summary>The oldest workspaces are deleted while all take more than this many GB, when the cleanup by size is on.</summary>
  public IProperty<int> CleanupBySizeThreshold { get; } = new Property<int>("CleanupBySizeThreshold", 10);
}
