using System;
using System.Collections.Generic;
using System.Linq;

namespace DPA.Monitoring.Counters;

internal static class CounterCollectionParser
{
  /// <summary>
  /// Empty items and items with an empty provider name are dropped before merging.
  /// </summary>
  internal static Dictionary<string, string[]?> Parse(IEnumerable<string> collectionStrings) => ToDictionary(
    collectionStrings
      .Select(item => ParseItem(item.AsSpan()))
      .Where(parsed => parsed != null && !string.IsNullOrEmpty(parsed.Value.Item1))
      .Select(parsed => parsed!.Value));

  private static Dictionary<string, string[]?> ToDictionary(
    IEnumerable<(string provider, string[]? counters)> items)
  {
    var dictionary = new Dictionary<string, string[]?>();

    foreach (var (provider, counters) in items)
    {
      // When a provider appears more than once, its counter lists are merged. A null list, meaning
      // all counters, wins over any explicit list.
      if (!dictionary.TryGetValue(provider, out var existingItems))
      {
        dictionary.Add(provider, counters);
        continue;
      }

      // if counters is null, then there is no restriction on counters, all counters for this  provider
      if (existingItems == null)
        continue;

      if (counters == null)
        dictionary[provider] = null; // if counters set won't be specified, no restriction on event counters
      else
        dictionary[provider] = existingItems.Union(counters).Distinct().ToArray();
    }

    return dictionary;
  }

  /// <summary>
  /// Parses key-value collection tests, passed as strings, e.g., "Microsoft-Windows-DotNETRuntimePrivate[0x8000000,0x4000]"
  /// </summary>
  /// <param name="itemString">Collection item, e.g., <code>Microsoft-Windows-DotNETRuntimePrivate[0x8000000,0x4000]</code></param>
  /// <returns>Parsed collection item, key is EventPipes provider, value is enabled counters within provider</returns>
  private static (string provider, string[]? counters)? ParseItem(ReadOnlySpan<char> itemString)
  {
    if (itemString.IsEmpty)
      return null;

    var squareBracketIndex = itemString.IndexOf('[');

    if (squareBracketIndex == -1)
    {
      // case 2: collection item is single string (e.g., "Microsoft-Windows-DotNETRuntime,Microsoft-DotNETCore-SampleProfiler")
      var provider = itemString.ToString();
      return (provider, null);
    }
    else
    {
      // case 3: collection item is single string with list of counters (e.g., "Microsoft-Windows-DotNETRuntime[0x8000000,0x4000]")

      // Provider name goes before "["
      var providerName = itemString[..squareBracketIndex].Trim();

      // counters is contained within "[", "]"
      var countersString = itemString[(squareBracketIndex + 1)..^1].Trim();

      // An empty bracket, as in "P[]", means all counters, the same as no bracket at all.
      if (countersString.IsEmpty)
        return (providerName.ToString(), null);

      var counters = ParseItemCollection(countersString);

      return (providerName.ToString(), counters);
    }
  }

  /// <summary>
  /// Parses collection items specified as part of ListItem, (which are splits by comma), e.g., "0x8000000,0x4000"
  /// </summary>
  /// <param name="itemCollectionString">ListItem without keyword and semicolon</param>
  /// <returns>Collection of specified items</returns>
  private static string[]? ParseItemCollection(ReadOnlySpan<char> itemCollectionString)
  {
    var items = new List<string>();

    // e.g. 0x8000000,0x4000
    var remaining = itemCollectionString;
    var indexOf = remaining.IndexOf(',');
    while (indexOf != -1)
    {
      var segment = remaining[..indexOf].Trim();
      if (!segment.IsEmpty)
        items.Add(segment.ToString());

      remaining = remaining[(indexOf + 1)..];
      indexOf = remaining.IndexOf(',');
    }

    var finalSegment = remaining.Trim();
    if (!finalSegment.IsEmpty)
      items.Add(finalSegment.ToString());

    return items.Count > 0 ? items.ToArray() : null;
  }
}
