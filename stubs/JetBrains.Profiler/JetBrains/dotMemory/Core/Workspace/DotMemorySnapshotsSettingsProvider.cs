// Stands in for the memory profiler libraries' settings of where workspaces (snapshots) are kept: by default the host's Workspaces folder.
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
}
