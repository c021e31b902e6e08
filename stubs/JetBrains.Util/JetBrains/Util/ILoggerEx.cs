// Stand-in for the platform's logger shortcuts that take the logger as an argument.
namespace JetBrains.Util
{
  public static class ILoggerEx
  {
    public static void Warn(this ILogger logger, string message) => JetBrains.Diagnostics.LogEx.Warn(logger, message);

    /// <summary>The logger when it writes warnings, else null.</summary>
    public static ILogger? WhenWarn(this ILogger logger) => logger.IsEnabled(JetBrains.Diagnostics.LoggingLevel.WARN) ? logger : null;

    public static void Trace(this ILogger logger, string message) => JetBrains.Diagnostics.LogEx.Trace(logger, message);

    public static void Trace(this ILogger logger, string format, params object?[] args) => JetBrains.Diagnostics.LogEx.Trace(logger, string.Format(format, args));
  }
}
