/*
 * Maps each CounterType member to its string name; any other value, such as an undefined cast,
 * throws ArgumentOutOfRangeException.
 */
using System;

namespace DPA.Monitoring.Counters;

internal static class CounterTypeHelper
{
  private const string Metric = "Metric";
  private const string Rate = "Rate";

  internal static string ToValue(this CounterType type)
  {
    return type switch
    {
      CounterType.Metric => Metric,
      CounterType.Rate => Rate,
      _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
    };
  }
}
