// Stands in for the profiler libraries' open settings file, whose values can be read, set and watched.
using JetBrains.Application.Settings;
using JetBrains.Util;

namespace JetBrains.Common.Util.Shell;

public sealed class LiveSettingsFile
{
  public LiveSettingsFile(FileSystemPath path, IContextBoundSettingsStoreLive settingsFile)
  {
    Path = path;
    SettingsFile = settingsFile;
  }

  public FileSystemPath Path { get; }

  public IContextBoundSettingsStoreLive SettingsFile { get; }
}
