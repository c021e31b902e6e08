/*
 * Immutable record of one event counter's mean value over IntervalSec, keyed by provider and name.
 */
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Lifetimes;

namespace DPA.Core.DataCollector.Dal.EventCounters;

public readonly record struct MeanEventCounter(string ProviderName, string Name, string DisplayName, string DisplayUnits, double Mean, float IntervalSec);
