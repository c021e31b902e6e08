// Stands in for the platform's helpers that look at how many items a sequence has.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JetBrains.Util;

public static class EnumerableHasMultipleEx
{
  public static bool HasMultiple<T>(this IEnumerable<T> items) => items.Take(2).Count() == 2;

  /// <summary>The single item; with several, the first; with none, default; either way but one item the message is logged as an error.</summary>
  public static T? SingleOrFirstOrDefaultErr<T>(this IEnumerable<T> items, string message)
  {
    var list = items.Take(2).ToList();
    if (list.Count != 1) Logging.Logger.GetLogger(typeof(EnumerableHasMultipleEx).Name).Error(message);
    return list.FirstOrDefault();
  }

  public static IReadOnlyCollection<T> AsReadOnlyCollection<T>(this IEnumerable<T> items) => items as IReadOnlyCollection<T> ?? items.ToList();
}
