// Stands in for the platform's helpers that render values and sets of values for log messages, quoting where a value has spaces.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util;

public static class QuoteEx
{
  public static string QuoteIfNeeded(this object? value)
  {
    var text = value?.ToString() ?? "null";
    return text.IndexOf(' ') >= 0 ? "\"" + text + "\"" : text;
  }

  public static string QuoteListIfNeeded<T>(this IEnumerable<T> items) => "[" + string.Join(", ", items.Select(i => QuoteIfNeeded(i))) + "]";

  public static string QuoteSetIfNeeded<T>(this IEnumerable<T> items) => "{" + string.Join(", ", items.Select(i => QuoteIfNeeded(i))) + "}";
}
