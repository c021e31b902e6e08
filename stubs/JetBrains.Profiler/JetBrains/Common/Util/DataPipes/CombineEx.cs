// Stands in for the profiler libraries' combination of asynchronous data pipes: the combined value follows both
// sources once each has a value.
using System;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.Common.Util.DataPipes;

public static class CombineEx
{
  public static IAsyncDataProvider<TResult> Combine<T1, T2, TResult>(this IAsyncDataProvider<T1> first, IAsyncDataProvider<T2> second,
    Func<T1, T2, TResult> combine) => new AsyncProvider<TResult>(((IDataProvider<T1>) first).Combine(second, combine));

  public static IDataProvider<TResult> Combine<T1, T2, TResult>(IDataProvider<T1> first, IDataProvider<T2> second,
    Func<T1, T2, TResult> combine) => first.Combine(second, combine);

  public static IAsyncDataProvider<TResult> Combine<T1, T2, T3, T4, TResult>(IAsyncDataProvider<T1> first, IAsyncDataProvider<T2> second,
    IAsyncDataProvider<T3> third, IAsyncDataProvider<T4> fourth, Func<T1, T2, T3, T4, TResult> combine) =>
    first.Combine(second, (a, b) => (a, b)).Combine(third.Combine(fourth, (c, d) => (c, d)),
      (ab, cd) => combine(ab.a, ab.b, cd.c, cd.d));

  // The two latest values as a pair, once each source has one.
  public static IDataProvider<Pair<T1, T2>> Combine<T1, T2>(IDataProvider<T1> first, IDataProvider<T2> second) => first.Combine(second, Pair.Of);

  /// <summary>The source as an asynchronous pipe.</summary>
  public static IAsyncDataProvider<T> Switch<T>(this IDataProvider<T> source) => source as IAsyncDataProvider<T> ?? new AsyncProvider<T>(source);

  private sealed class AsyncProvider<T> : IAsyncDataProvider<T>
  {
    private readonly IDataProvider<T> mySource;
    public AsyncProvider(IDataProvider<T> source) => mySource = source;
    public void Subscribe(Lifetime lifetime, Action<T> handler) => mySource.Subscribe(lifetime, handler);
  }
}
