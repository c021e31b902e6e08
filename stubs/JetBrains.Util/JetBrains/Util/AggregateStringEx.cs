// Stands in for the platform's helper that joins the items of a sequence into one string.
using System;
using System.Collections.Generic;
using System.Text;

namespace JetBrains.Util
{
  public static class AggregateStringEx
  {
    public static string AggregateString<T>(this IEnumerable<T> items, string separator, Action<StringBuilder, T> append)
    {
      var builder = new StringBuilder();
      var first = true;
      foreach (var item in items)
      {
        if (!first) builder.Append(separator);
        first = false;
        append(builder, item);
      }
      return builder.ToString();
    }

    public static string AggregateString(this IEnumerable<string> items, string separator) => string.Join(separator, items);

    public static string AggregateString<T>(this IEnumerable<T> items) => string.Join(", ", items);
  }
}
