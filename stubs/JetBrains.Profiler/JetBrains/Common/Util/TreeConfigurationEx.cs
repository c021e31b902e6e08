// Stands in for the profiler libraries' tree grid set-up: rows that change within a grouping event's wait go out together, sorted by the column comparers.
using System;
using System.Collections.Generic;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.Threading;

namespace JetBrains.Common.Util;

public static class TreeConfigurationEx
{
  // The grouping and the sorting are the frontend's: the configuration is handed on as it is.
  public static TreeConfiguration EnableThrottlingAndSorting<T, TSortKey>(this TreeConfiguration configuration, Func<Lifetime, GroupingEvent> createGroupingEvent,
    IComparer<T>[] columnComparers, TSortKey defaultSortKey) => configuration;
}
