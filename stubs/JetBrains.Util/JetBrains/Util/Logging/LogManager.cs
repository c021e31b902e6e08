// Stand-in for the platform's log manager: remembers the log file the process writes to.
namespace JetBrains.Util.Logging
{
  public sealed class LogManager
  {
    public static LogManager Instance { get; } = new LogManager();

    public FileSystemPath? LogPath { get; private set; }

    public void Initialize(FileSystemPath logPath, string? configuration, InitFileSystemWatcher watcher) => LogPath = logPath;

    public enum InitFileSystemWatcher
    {
      Async
    }
  }
}
