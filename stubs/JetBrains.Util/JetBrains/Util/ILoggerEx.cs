// Stand-in for the platform's logger shortcuts that take the logger as an argument.
namespace JetBrains.Util
{
  public static class ILoggerEx
  {
    public static void Warn(ILogger logger, string message) => JetBrains.Diagnostics.LogEx.Warn(logger, message);

    public static void Trace(this ILogger logger, string message) => JetBrains.Diagnostics.LogEx.Trace(logger, message);

    public static void Verbose(this ILogger logger, string message) => JetBrains.Diagnostics.LogEx.Verbose(logger, message);
  }
}
