// Stands in for the profiler libraries' severity of a message to the user.
namespace JetBrains.Common.Util;

public enum AlertSeverity
{
  Info,
  Warning,
  Error
}
