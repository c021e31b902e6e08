// Stands in for the profiler libraries' operators over data pipes.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.Common.Util.DataPipes;

public static class DataPipeEx
{
  public static IDataProvider<TResult> Transform<T, TResult>(this IDataProvider<T> source, Func<T, TResult> map) =>
    new DerivedProvider<TResult>((lifetime, push) => source.Subscribe(lifetime, v => push(map(v))));

  /// <summary>The same values; the tracker sees each one before the subscribers do.</summary>
  public static IDataProvider<T> TrackBeforeChange<T>(this IDataProvider<T> source, Action<Maybe<T>> track) =>
    new DerivedProvider<T>((lifetime, push) => source.Subscribe(lifetime, v =>
    {
      track(v);
      push(v);
    }));

  public static IDataProvider<TResult> Transform<T1, T2, TResult>(this IDataProvider<Pair<T1, T2>> source, Func<T1, T2, TResult> map) =>
    source.Transform(pair => map(pair.First, pair.Second));

  /// <summary>Like Transform; a value the map fails on becomes <paramref name="onError"/>.</summary>
  public static IDataProvider<TResult> TransformSafe<T, TResult>(this IDataProvider<T> source, Func<T, TResult> map, TResult onError = default) =>
    source.Transform(v =>
    {
      try
      {
        return map(v);
      }
      catch (Exception)
      {
        return onError;
      }
    });

  /// <summary>Like TransformSafe; the map also gets a lifetime that lasts until the next value.</summary>
  public static IDataProvider<TResult> TransformWithLifetimeSafe<T, TResult>(this IDataProvider<T> source, Func<Lifetime, T, TResult> map,
    TResult onError) =>
    new DerivedProvider<TResult>((lifetime, push) => source.Subscribe(lifetime, new LifetimedValueUpdatedHandler<T>((valueLifetime, v) =>
    {
      TResult result;
      try
      {
        result = map(valueLifetime, v);
      }
      catch (Exception)
      {
        result = onError;
      }
      push(result);
    })));

  // Each value comes with a lifetime that ends when the next value comes or the subscription ends.
  public static void Subscribe<T>(this IDataProvider<T> source, Lifetime lifetime, LifetimedValueUpdatedHandler<T> handler)
  {
    var sequential = new SequentialLifetimes(lifetime);
    source.Subscribe(lifetime, v => handler.Handler(sequential.Next(), v));
  }

  /// <summary>Like Subscribe with a lifetime per value; a handler that fails does not stop the next values.</summary>
  public static void SubscribeWithLifetimeSafe<T>(this IDataProvider<T> source, Lifetime lifetime, Action<Lifetime, T> handler) =>
    source.Subscribe(lifetime, new LifetimedValueUpdatedHandler<T>((valueLifetime, v) =>
    {
      try
      {
        handler(valueLifetime, v);
      }
      catch (Exception)
      {
      }
    }));

  public static IDataProvider<bool> And(this IDataProvider<bool> first, IDataProvider<bool> second) => first.Combine(second, (a, b) => a && b);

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

  /// <summary>The value the source holds now (default when it holds none).</summary>
  public static T GetValue<T>(this IDataProvider<T> source)
  {
    using var lifetime = new LifetimeDefinition();
    return source.ToSink(lifetime.Lifetime).ValueOrDefault();
  }

  public static T ValueOrDefault<T>(this IDataSink<T> sink) => sink.HasValue ? sink.Value : default;

  // The list's items, again after every change, for as long as the lifetime lives.
  public static IDataProvider<IReadOnlyList<T>> ToDataProvider<T>(this ICollectionEvents<T> list, Lifetime lifetime)
  {
    var provider = new DataController<IReadOnlyList<T>>(list.ToList());
    list.AddRemove.Advise(lifetime, _ => provider.Value = list.ToList());
    return provider;
  }

  // Here updates are not held back: every value passes at once.
  public static IDataProvider<T> DeferUpdate<T>(this IDataProvider<T> source, TimeSpan delay) => source;

  public static IProperty<T> ToProperty<T>(this IDataProvider<T> source, Lifetime lifetime, string id)
  {
    var property = new Property<T>(id, default);
    source.Subscribe(lifetime, v => property.Value = v);
    return property;
  }

  public static void BindToRd<T>(this IDataProvider<T> source, Lifetime lifetime, IProperty<T> target) =>
    source.Subscribe(lifetime, v => target.Value = v);

  public static void BindToRd<T>(this IDataProviderBase<T> source, Lifetime lifetime, IViewableProperty<T> target) =>
    source.Subscribe(lifetime, v => target.Value = v);

  // The target gets each value converted; the converter also gets the binding's lifetime.
  public static void BindToRd<T, TTarget>(this IDataProviderBase<T> source, Lifetime lifetime, IViewableProperty<TTarget> target,
    Func<Lifetime, T, TTarget> convert) =>
    source.Subscribe(lifetime, v => target.Value = convert(lifetime, v));

  // The value of the pipe that the source holds now; each new inner pipe replaces the one before.
  public static IDataProvider<T> Flatten<T>(this IDataProvider<IDataProvider<T>> source, bool threadSafe) =>
    new DerivedProvider<T>((lifetime, push) =>
      source.Subscribe(lifetime, new LifetimedValueUpdatedHandler<IDataProvider<T>>((innerLifetime, inner) => inner?.Subscribe(innerLifetime, push))));

  // Here asynchronous pipes already tell their subscribers on the thread that sets the value.
  public static IDataProvider<T> AsSyncDataProvider<T>(this IAsyncDataProvider<T> source) => source;

  // Each side follows the other for the lifetime; the pipe's value wins at the start.
  public static void BindTwoWayRd<T>(this IDataController<T> source, Lifetime lifetime, IViewableProperty<T> target)
  {
    source.Subscribe(lifetime, v => target.Value = v);
    target.Advise(lifetime, v => source.Value = v);
  }

  // A provider computed from others: each subscriber gets its own chain, ended with its lifetime.
  public static IDataProvider<TResult> Combine<T1, T2, T3, TResult>(this IDataProvider<T1> first, IDataProvider<T2> second,
    IDataProvider<T3> third, Func<T1, T2, T3, TResult> combine) =>
    first.Combine(second, (a, b) => Pair.Of(a, b)).Combine(third, (ab, c) => combine(ab.First, ab.Second, c));

  public static IDataProvider<TResult> Combine<T1, T2, T3, T4, TResult>(this IDataProvider<T1> first, IDataProvider<T2> second,
    IDataProvider<T3> third, IDataProvider<T4> fourth, Func<T1, T2, T3, T4, TResult> combine) =>
    first.Combine(second, third, (a, b, c) => Pair.Of(Pair.Of(a, b), c)).Combine(fourth, (abc, d) => combine(abc.First.First, abc.First.Second, abc.Second, d));

  // Combines the providers' latest values, once each has one.
  public static IDataProvider<TResult> Combine<T, TResult>(this IDataProvider<T>[] sources, Func<T[], TResult> combine) =>
    sources.Aggregate(DataProviders.Create(Array.Empty<T>()) as IDataProvider<T[]>,
      (all, source) => all.Combine(source, (values, value) => values.Append(value).ToArray())).Transform(combine);

  // Takes apart the nested pairs that a three-way combination was folded into.
  public static void Subscribe<T1, T2, T3>(this IDataProvider<Pair<Pair<T1, T2>, T3>> source, Lifetime lifetime, Action<T1, T2, T3> handler) =>
    source.Subscribe(lifetime, v => handler(v.First.First, v.First.Second, v.Second));

  public static IDataProvider<T> Filter<T>(this IDataProvider<T> source, Func<T, bool> predicate) =>
    new DerivedProvider<T>((lifetime, push) => source.Subscribe(lifetime, v => { if (predicate(v)) push(v); }));

  // Values already reach subscribers on the thread that sets them.
  public static IDataProvider<T> SwitchToMainThread<T>(this IDataProvider<T> source, bool sync) => source;

  public static IDataProvider<T> SwitchToMainThread<T>(this IDataProvider<T> source) => source;

  public static IDataController<T> AsDataController<T>(this T value) => DataProviders.Create(value);

  public static IDataProvider<T> ToDataProvider<T>(this IReadonlyProperty<T> property, Lifetime lifetime)
  {
    var provider = new DataController<T>(property.Value);
    property.Change.Advise(lifetime, v => provider.Value = v);
    return provider;
  }

  public static IDataProvider<T> ToDataProvider<T>(this IProperty<T> property) =>
    new DerivedProvider<T>((lifetime, push) => property.Change.Advise(lifetime, args => { if (args.HasNew) push(args.New); }));

  private sealed class DerivedProvider<T> : IDataProvider<T>
  {
    private readonly Action<Lifetime, Action<T>> mySubscribe;
    public DerivedProvider(Action<Lifetime, Action<T>> subscribe) => mySubscribe = subscribe;
    public void Subscribe(Lifetime lifetime, Action<T> handler) => mySubscribe(lifetime, handler);
  }
}
