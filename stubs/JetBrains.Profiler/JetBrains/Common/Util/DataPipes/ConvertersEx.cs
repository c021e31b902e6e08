// Stands in for the profiler libraries' conversions of properties into asynchronous data pipes: a subscriber gets
// the current value, then every change.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.DataPipes;

public static class ConvertersEx
{
  public static IAsyncDataProvider<T> ToAsyncDataProvider<T>(this IProperty<T> property) =>
    new Provider<T>((lifetime, handler) => property.Change.Advise(lifetime, args => handler(args.New)));

  public static IAsyncDataProvider<T> ToAsyncDataProvider<T>(this IReadonlyProperty<T> property, Lifetime lifetime) =>
    new Provider<T>((subscription, handler) => property.Advise(subscription.Intersect(lifetime), handler));

  private sealed class Provider<T> : IAsyncDataProvider<T>
  {
    private readonly Action<Lifetime, Action<T>> mySubscribe;
    public Provider(Action<Lifetime, Action<T>> subscribe) => mySubscribe = subscribe;
    public void Subscribe(Lifetime lifetime, Action<T> handler) => mySubscribe(lifetime, handler);
  }
}
