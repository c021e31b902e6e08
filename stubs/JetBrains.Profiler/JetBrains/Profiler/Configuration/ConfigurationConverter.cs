// Stands in for the profiler engine's converter of saved configurations to the text kept in settings.
using Newtonsoft.Json;

namespace JetBrains.Profiler.Configuration;

public static class ConfigurationConverter
{
  // Auto writes the concrete type of each interface-typed member (Info, Argument, ...), so the
  // text keeps which kind of profiling it describes.
  private static readonly JsonSerializerSettings ourSettings = new() { TypeNameHandling = TypeNameHandling.Auto };

  public static string Serialize(ConfigurationEntry entry) => JsonConvert.SerializeObject(entry, ourSettings);
}
