/*
 * Logging helpers: tracing updates of a data provider, and finding the folder that holds the logs.
 */
using System;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Util
{
  public static class LoggerEx
  {
    public static IDataProvider<T> TraceUpdates<T>(this IDataProvider<T> source, ILogger logger, string providerName, Func<T, string> itemToText = null)
    {
      // With tracing off, the source comes back untouched and no tracking is attached.
      if (!logger.IsTraceEnabled()) return source;
      // A null value prints "<null>". Otherwise the text comes from itemToText, falling back to
      // ToString when itemToText is absent or returns null.
      source = source.TrackBeforeChange(update => logger.Trace("{0} updated to: {1}", providerName, update.Value != null ? itemToText?.Invoke(update.Value) ?? update.Value.ToString() : "<null>"));
      return source;
    }
    
    public static FileSystemPath GetLogDirectory()
    {
      var path = FileSystemPath.TryParse(Environment.GetEnvironmentVariable("RESHARPER_HOST_LOG_DIR"));
      if (path.IsEmpty)
      {
        var logFile = Logger.LogFileName;
        path = logFile != null && !logFile.IsEmpty ? logFile.Parent : Logger.LogFolderPath;
      }
      return path;
    }
  }
}
