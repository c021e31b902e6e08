using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.DataCollector;
using JetBrains.Util;

namespace DPA.Monitoring.Counters;

internal sealed class CounterCollection
{
  /// <summary>
  /// Key: EventPipes provider name. Value: Counters collection. If counters collection is null - all counters are enabled for that provide 
  /// </summary>
  private readonly Dictionary<string, string[]?> myCounters;
  /// <summary>
  /// Provider names map to provider GUIDs. A provider missing from this map gets Guid.Empty.
  /// </summary>
  private readonly Dictionary<string, Guid> myCounterProvidersGuids;

  internal CounterCollection()
  {
    myCounters = new Dictionary<string, string[]?>();
    myCounterProvidersGuids = new Dictionary<string, Guid>();
  }

  /// <summary>
  /// https://docs.microsoft.com/dotnet/core/diagnostics/eventpipe#known-eventpipe-providers
  /// </summary>
  /// <param name="counterProviderCollectionStrings">E.g., "System.Runtime"</param>
  internal CounterCollection(IReadOnlyCollection<string> counterProviderCollectionStrings,
    Dictionary<string, Guid> counterProvidersGuids)
  {
    myCounters = CounterCollectionParser.Parse(counterProviderCollectionStrings);
    myCounterProvidersGuids = counterProvidersGuids;
  }

  /// <summary>
  /// Each dictionary key is already unique, so Distinct never removes anything. There is one entry
  /// per configured provider.
  /// </summary>
  internal List<CountersProviderInfo> CounterProviders => myCounters
    .Select(counter => counter.Key)
    .Distinct()
    .Select(provider => new CountersProviderInfo(provider,
      myCounterProvidersGuids.TryGetValue(provider, out var guid) ? guid : Guid.Empty))
    .ToList();

  /// <summary>
  /// Checks if counter specified is in the collection
  /// </summary>
  /// <param name="provider">The name of the provider this counter event which belongs to</param>
  /// <param name="counter">Counter name</param>
  /// <returns>True if counter is enabled, False otherwise</returns>
  internal bool Contains(string provider, string counter) =>
    myCounters.TryGetValue(provider, out var counters) &&
    (counters == null || counters.Contains(counter));
}
