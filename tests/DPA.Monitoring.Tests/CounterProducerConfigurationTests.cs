using System;
using System.Collections.Generic;
using DPA.Monitoring.Counters;

namespace DPA.Monitoring.Tests
{
  public class CounterProducerConfigurationTests
  {
    // A session passes on the counters and metric instruments its settings name: a provider or meter named alone passes
    // all of its own, one with a list only those listed; a repeated provider merges its lists, and alone it wins.
    [Fact]
    public void PassesOnlyTheCountersAndInstrumentsTheSettingsName()
    {
      var settings = new CounterProtocolSessionSettings(1000,
        new List<string> { "System.Runtime[cpu-usage,working-set]", "Custom[a]", "Custom[b]", "Other", "Other[x]" },
        new Dictionary<string, Guid>(),
        new List<string> { "System.Net.Http[requests-started]", "Meter" }, 10, 10);
      var configuration = new CounterProducerConfiguration(settings);

      Assert.True(configuration.IsCounterEnabled("System.Runtime", "cpu-usage"));
      Assert.False(configuration.IsCounterEnabled("System.Runtime", "gc-heap-size"));
      Assert.True(configuration.IsCounterEnabled("Custom", "a") && configuration.IsCounterEnabled("Custom", "b"));
      Assert.True(configuration.IsCounterEnabled("Other", "anything"));
      Assert.False(configuration.IsCounterEnabled("Unnamed", "cpu-usage"));
      Assert.True(configuration.IsMetricEnabled("System.Net.Http", "requests-started"));
      Assert.False(configuration.IsMetricEnabled("System.Net.Http", "requests-failed"));
      Assert.True(configuration.IsMetricEnabled("Meter", "any"));
      Assert.False(configuration.IsMetricEnabled("Unnamed", "any"));
    }
  }
}
