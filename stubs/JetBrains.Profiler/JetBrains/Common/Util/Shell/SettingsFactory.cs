// Stands in for the profiler libraries' settings files: each path gets its own settings store, kept in memory while this factory lives.
using System.Collections.Concurrent;
using JetBrains.Application.Settings;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.Common.Util.Shell;

public class SettingsFactory : ISettingsFactory
{
  private readonly ConcurrentDictionary<string, LiveSettingsFile> myFiles = new();

  public LiveSettingsFile OpenLiveSettingsFile(FileSystemPath path, Lifetime lifetime) =>
    myFiles.GetOrAdd(path.FullPath, _ => new LiveSettingsFile(path, new SettingsStore()));
}
