/*
 * Registers log files, either one path at a time or a FilesByMask set.
 */
using JetBrains.Util;

namespace DPA.Core.Util
{
  public interface ILogsCollector
  {
    void RegisterLogFile(FileSystemPath file);
    
    void RegisterLogFilesByMask(FilesByMask filesByMask);
  }
}
