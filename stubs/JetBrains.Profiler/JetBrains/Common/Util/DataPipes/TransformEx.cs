// Stands in for the profiler libraries' mapping of an asynchronous data pipe's values.
using System;

namespace JetBrains.Common.Util.DataPipes;

public static class TransformEx
{
  public static IAsyncDataProvider<TResult> Transform<T, TResult>(this IAsyncDataProvider<T> source, Func<T, TResult> map) =>
    ((IDataProvider<T>) source).Transform(map).Switch();
}
