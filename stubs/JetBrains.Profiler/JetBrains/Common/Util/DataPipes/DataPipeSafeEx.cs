// Stands in for the profiler libraries' data pipes combined from many.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.DataPipes;

public static class DataPipeSafeEx
{
  public static IDataProvider<T[]> Combine<T>(this IEnumerable<IDataProvider<T>> sources) => sources.ToArray().Combine(values => values);

  public static IDataProvider<TResult> CombineSafe<T1, T2, TResult>(this IDataProvider<T1> first, IDataProvider<T2> second,
    Func<T1, T2, TResult> combine) => first.Combine(second, combine);
}
