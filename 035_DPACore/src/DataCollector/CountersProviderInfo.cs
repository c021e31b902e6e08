/*
 * Pairs a counters provider name with its GUID and converts it to and from a "name:guid" string.
 */
using System;

namespace DPA.Core.DataCollector;

public record CountersProviderInfo(string ProviderName, Guid ProviderGuid) {
  public string CountersProviderToString() {
    return $"{ProviderName}:{ProviderGuid}";
  }

  public static CountersProviderInfo Parse(string countersProviderString) {
    // The split is at the first colon, so the name cannot contain one. With no colon, IndexOf
    // returns -1 and Substring throws.
    var separatorIndex = countersProviderString.IndexOf(':');
    var providerName = countersProviderString.Substring(0, separatorIndex);
    var providerGuid = Guid.Parse(countersProviderString.Substring(separatorIndex + 1));
    return new(providerName, providerGuid);
  }
}
