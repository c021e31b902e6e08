/*
 * Lets code written against Microsoft.Extensions.Logging write into the host's own logger. Each
 * Log call turns into one message string, optionally prefixed, and is passed on with the exception
 * and a mapped level. The generic subclass supplies the service type's short name as the prefix,
 * so each injected ILogger<T> labels its messages by type.
 */
using System;
using System.Text;
using JetBrains.Diagnostics;
using Microsoft.Extensions.Logging;

namespace JetBrains.Debugger.BrowserHub.Logging
{
  internal class MicrosoftLoggerAdaptor<TService> : MicrosoftLoggerAdaptor, ILogger<TService>
  {
    public MicrosoftLoggerAdaptor(JetBrains.Util.ILogger riderLogger)
      : base(riderLogger, typeof(TService).Name)
    {
    }
  }

  internal class MicrosoftLoggerAdaptor : ILogger , IDisposable
  {
    private readonly string _prefix;
    private readonly JetBrains.Util.ILogger _riderLogger;

    public MicrosoftLoggerAdaptor(JetBrains.Util.ILogger riderLogger, string prefix = null)
    {
      _prefix = prefix;
      _riderLogger = riderLogger;
    }

    public void Log<TState>(
      LogLevel logLevel,
      EventId eventId,
      TState state,
      Exception exception,
      Func<TState, Exception, string> formatter)
    {
      var builder = new StringBuilder();
      if (!string.IsNullOrEmpty(_prefix))
      {
        builder.Append(_prefix);
        builder.Append(": ");
      }

      // The state is appended through its ToString and the formatter argument is ignored. For
      // example, prefix "Worker" and state "started" give "Worker: started", with the exception
      // passed separately.
      builder.Append(state);
      _riderLogger.Log(Map(logLevel), builder.ToString(), exception);
    }

    /// <summary>
    /// Filtering is left to the wrapped logger, since every level reports as enabled here.
    /// </summary>
    public bool IsEnabled(LogLevel logLevel) => true;

    /// <summary>
    /// Scopes are not tracked: returning this instance makes disposing a scope a call to the empty
    /// Dispose.
    /// </summary>
    public IDisposable BeginScope<TState>(TState state) => this;

    public void Dispose() { }

    /// <summary>
    /// Debug maps to VERBOSE. Any value outside the seven named levels throws
    /// ArgumentOutOfRangeException, which escapes from Log.
    /// </summary>
    private static LoggingLevel Map(LogLevel level) =>
      level switch
      {
        LogLevel.Trace => LoggingLevel.TRACE,
        LogLevel.Debug => LoggingLevel.VERBOSE,
        LogLevel.Information => LoggingLevel.INFO,
        LogLevel.Warning => LoggingLevel.WARN,
        LogLevel.Error => LoggingLevel.ERROR,
        LogLevel.Critical => LoggingLevel.FATAL,
        LogLevel.None => LoggingLevel.OFF,
        _ => throw new ArgumentOutOfRangeException(nameof(level), level, null)
      };
  }
}
