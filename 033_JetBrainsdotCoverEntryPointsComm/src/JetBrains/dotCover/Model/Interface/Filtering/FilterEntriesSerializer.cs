// Filter lists as stored in the settings: a JSON array of {"Value", "Enabled"} objects.
using System.Collections.Generic;
using System.Text.Json;

namespace JetBrains.dotCover.Model.Interface.Filtering
{
  public static class FilterEntriesSerializer
  {
    public static string Serialize(IReadOnlyList<FilterEntry> entries) => JsonSerializer.Serialize(entries);

    /// <summary>
    /// Empty for null, empty or unreadable text.
    /// </summary>
    public static IReadOnlyList<FilterEntry> ParseOrGetEmpty(string json)
    {
      if (string.IsNullOrWhiteSpace(json))
        return new FilterEntry[0];
      try
      {
        return JsonSerializer.Deserialize<List<FilterEntry>>(json) ?? new List<FilterEntry>();
      }
      catch (JsonException)
      {
        return new FilterEntry[0];
      }
    }
  }
}
