// Stands in for the profiler libraries' operators over data pipes.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.DataPipes;

public static class DataPipeEx
{
  public static IDataProvider<TResult> Transform<T, TResult>(this IDataProvider<T> source, Func<T, TResult> map) =>
    new DerivedProvider<TResult>((lifetime, push) => source.Subscribe(lifetime, v => push(map(v))));

  public static IDataProvider<bool> Invert(this IDataProvider<bool> source) => source.Transform(v => !v);

  public static IDataProvider<TResult> Combine<T1, T2, TResult>(this IDataProvider<T1> first, IDataProvider<T2> second,
    Func<T1, T2, TResult> combine) =>
    new DerivedProvider<TResult>((lifetime, push) =>
    {
      var a = new DataController<T1>();
      var b = new DataController<T2>();
      void Push() { if (a.HasValue && b.HasValue) push(combine(a.Value, b.Value)); }
      a.Subscribe(lifetime, _ => Push());
      b.Subscribe(lifetime, _ => Push());
      first.Subscribe(lifetime, v => a.Value = v);
      second.Subscribe(lifetime, v => b.Value = v);
    });

  public static IDataSink<T> ToSink<T>(this IDataProvider<T> source, Lifetime lifetime)
  {
    var sink = new DataController<T>();
    source.Subscribe(lifetime, v => sink.Value = v);
    return sink;
  }

  public static T ValueOrDefault<T>(this IDataSink<T> sink) => sink.HasValue ? sink.Value : default;

  // A provider computed from others: each subscriber gets its own chain, ended with its lifetime.
  private sealed class DerivedProvider<T> : IDataProvider<T>
  {
    private readonly Action<Lifetime, Action<T>> mySubscribe;
    public DerivedProvider(Action<Lifetime, Action<T>> subscribe) => mySubscribe = subscribe;
    public void Subscribe(Lifetime lifetime, Action<T> handler) => mySubscribe(lifetime, handler);
  }
}
