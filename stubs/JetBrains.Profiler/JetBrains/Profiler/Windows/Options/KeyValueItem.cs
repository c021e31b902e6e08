// Stands in for the profiler engine's name/value pair (an environment variable of the profiled process).
namespace JetBrains.Profiler.Windows.Options;

public class KeyValueItem
{
  public string Key { get; set; }
  public string Value { get; set; }
}
