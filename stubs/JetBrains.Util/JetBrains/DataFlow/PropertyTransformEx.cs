// Stands in for the data-flow library's properties derived from other properties: mapped, combined, flowed into viewable ones.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow;

public static class PropertyTransformEx
{
  public static IProperty<TResult> Select<T, TResult>(this IProperty<T> source, string id, Func<T, TResult> selector)
  {
    var result = new Property<TResult>(id, selector(source.Value));
    source.Change.Advise(Lifetime.Eternal, args => result.Value = selector(args.New));
    return result;
  }

  public static IProperty<TResult> CombineCustom<T1, T2, TResult>(this IProperty<T1> first, IProperty<T2> second, string id,
    Func<T1, T2, TResult> combine)
  {
    var result = new Property<TResult>(id, combine(first.Value, second.Value));
    first.Change.Advise(Lifetime.Eternal, _ => result.Value = combine(first.Value, second.Value));
    second.Change.Advise(Lifetime.Eternal, _ => result.Value = combine(first.Value, second.Value));
    return result;
  }
}
