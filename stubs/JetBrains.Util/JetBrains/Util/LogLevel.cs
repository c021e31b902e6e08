// Stands in for the utility library's log level names.
namespace JetBrains.Util
{
  public enum LogLevel
  {
    Off,
    Error,
    Warn,
    Info,
    Verbose,
    Trace
  }
}
