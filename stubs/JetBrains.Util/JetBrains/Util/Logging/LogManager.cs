// Stand-in for the platform's log manager: remembers the log file the process writes to.
namespace JetBrains.Util.Logging
{
  public sealed class LogManager
  {
    public static LogManager Instance { get; } = new LogManager();

    public FileSystemPath? LogPath { get; private set; }

    public void Initialize(FileSystemPath logPath, string? configuration, InitFileSystemWatcher watcher) => LogPath = logPath;

    public XmlLogConfigModel? Config { get; private set; }

    public void SetConfig(XmlLogConfigModel config) => Config = config;

    /// <summary>Sends every log line to the listener while the lifetime lives.</summary>
    public void AddOmnipresentLogger(JetBrains.Lifetimes.Lifetime lifetime, ILogEventListener listener) =>
      Logger.AttachRootListener(lifetime, listener, JetBrains.Diagnostics.LoggingLevel.INFO);

    public enum InitFileSystemWatcher
    {
      Async
    }
  }
}
