// Stands in for the diagnostics library's LoggingLevel: how much a log writes.
namespace JetBrains.Diagnostics
{
  public enum LoggingLevel
  {
    OFF,
    FATAL,
    ERROR,
    WARN,
    INFO,
    VERBOSE,
    TRACE
  }
}
