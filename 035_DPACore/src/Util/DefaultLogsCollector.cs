using System.Collections.Generic;
using JetBrains.Util;

namespace DPA.Core.Util
{
  /// <summary>
  /// Keeps the log files and masks registered with it, for whoever gathers the logs.
  /// </summary>
  public class DefaultLogsCollector : ILogsCollector
  {
    public List<FileSystemPath> LogFiles { get; } = new List<FileSystemPath>();

    public List<FilesByMask> LogFileMasks { get; } = new List<FilesByMask>();

    public void RegisterLogFile(FileSystemPath file) => LogFiles.Add(file);

    public void RegisterLogFilesByMask(FilesByMask filesByMask) => LogFileMasks.Add(filesByMask);
  }
}
