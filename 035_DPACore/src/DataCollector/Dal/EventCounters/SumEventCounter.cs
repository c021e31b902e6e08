using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Lifetimes;

namespace DPA.Core.DataCollector.Dal.EventCounters;

/// <summary>
/// https://learn.microsoft.com/en-us/dotnet/core/diagnostics/available-counters#sum
/// </summary>
public readonly record struct SumEventCounter(string ProviderName, string Name, string DisplayName, string DisplayUnits, double Increment, float IntervalSec);
