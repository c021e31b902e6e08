// Stand-in for the platform's logger registry: named loggers that write to the root listeners attached for a lifetime.
using System;
using System.Collections.Generic;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util.Logging;

namespace JetBrains.Util.Logging
{
  public static class Logger
  {
    private static readonly List<(ILogEventListener Listener, LoggingLevel Level)> ourListeners = new();

    public static ILogger GetLogger(Type type) => GetLogger(type.FullName ?? type.Name);

    public static ILogger GetLogger(string name) => new ListenerLogger(name);

    /// <summary>The logger of no particular category.</summary>
    public static ILogger Root { get; } = GetLogger("Root");

    public static ILogger GetLogger<T>() => GetLogger(typeof(T));

    /// <summary>The current log file: none, as the listeners here write where they were set up.</summary>
    public static FileSystemPath LogFileName => FileSystemPath.Empty;

    /// <summary>The folder for log files: the system's temporary folder.</summary>
    public static FileSystemPath LogFolderPath => FileSystemPath.Parse(System.IO.Path.GetTempPath());

    /// <summary>Logs the exception at the warning level without passing it on.</summary>
    public static void LogExceptionSilently(Exception exception) => GetLogger("Exceptions").Log(LoggingLevel.WARN, exception.Message, exception);

    public static void LogMessage(LoggingLevel level, string message) => Root.Log(level, message);

    public static void LogException(Exception exception) => LogException(exception.Message, exception);

    public static void LogException(string message, Exception exception) => GetLogger("Exceptions").Log(LoggingLevel.ERROR, message, exception);
    /// <summary>Runs the action; an exception is logged as an error and swallowed.</summary>
    public static void Catch(Action action)
    {
      try { action(); }
      catch (Exception e) { GetLogger("Logger").Log(LoggingLevel.ERROR, e.Message, e); }
    }

    /// <summary>Runs the action; a failure is logged at the warning level and goes no further.</summary>
    public static void CatchSilent(Action action) => Root.CatchSilent(action);

    public static void AttachRootListener(Lifetime lifetime, ILogEventListener listener, LoggingLevel level)
    {
      var entry = (listener, level);
      lock (ourListeners) ourListeners.Add(entry);
      lifetime.OnTermination(() =>
      {
        lock (ourListeners) ourListeners.Remove(entry);
        listener.Dispose();
      });
    }

    private sealed class ListenerLogger : ILogger
    {
      public ListenerLogger(string category) => Category = category;

      public string Category { get; }

      public bool IsEnabled(LoggingLevel level)
      {
        lock (ourListeners) return ourListeners.Exists(l => level != LoggingLevel.OFF && level <= l.Level);
      }

      public void Log(LoggingLevel level, string message, Exception exception = null)
      {
        var text = $"{DateTime.Now:HH:mm:ss.fff} |{level.ToString()[0]}| {Category} | {message}{(exception == null ? "" : Environment.NewLine + exception)}";
        var logEvent = LogEvent.Create(Category, level, message, exception, text);
        lock (ourListeners)
          foreach (var (listener, listenerLevel) in ourListeners)
            if (level != LoggingLevel.OFF && level <= listenerLevel)
              #if NETCOREAPP
              listener.OnLogEvent(logEvent);
#else
              listener.OnLogEvent(text);
#endif
      }
    }
  }
}
