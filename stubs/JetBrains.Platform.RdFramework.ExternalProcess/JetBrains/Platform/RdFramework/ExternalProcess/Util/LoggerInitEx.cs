// Stands in for the platform's external-process logging setup: sends the process's log to one file for a lifetime.
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.Platform.RdFramework.ExternalProcess.Util
{
  public static class LoggerInitEx
  {
    public static void InitLogger(this string path, Lifetime lifetime, LoggingLevel level)
    {
      Logger.AttachRootListener(lifetime, new FileLogEventListener(FileSystemPath.Parse(path), true, new FileLogEventListener.Rolling(10 * 1024 * 1024, 3)), level);
    }
  }
}
