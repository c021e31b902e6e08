// Stands in for the platform's StringBuilder helpers: appending items with a delimiter between them, a formatted line.
using System;
using System.Collections.Generic;
using System.Text;

namespace JetBrains.Util;

public static class StringBuilderEx
{
  public static StringBuilder AppendDelimited<T>(this StringBuilder builder, IEnumerable<T> items, Func<T, string> toString, string delimiter)
  {
    var first = true;
    foreach (var item in items)
    {
      if (!first) builder.Append(delimiter);
      builder.Append(toString(item));
      first = false;
    }
    return builder;
  }

  public static StringBuilder AppendDelimited<T>(this StringBuilder builder, IEnumerable<T> items, string delimiter) =>
    builder.AppendDelimited(items, item => item?.ToString(), delimiter);

  public static StringBuilder AppendLine(this StringBuilder builder, string format, params object[] args) =>
    builder.AppendFormat(format, args).AppendLine();
}
