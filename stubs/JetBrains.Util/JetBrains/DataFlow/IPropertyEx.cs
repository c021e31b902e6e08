// Stands in for the data-flow library's property computed from several properties.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow;

public static class IPropertyEx
{
  public static IProperty<TResult> Select<T1, T2, T3, TResult>((IProperty<T1> First, IProperty<T2> Second, IProperty<T3> Third) sources,
    string id, Func<T1, T2, T3, TResult> combine)
  {
    TResult Compute() => combine(sources.First.Value, sources.Second.Value, sources.Third.Value);
    var result = new Property<TResult>(id, Compute());
    sources.First.Change.Advise(Lifetime.Eternal, _ => result.Value = Compute());
    sources.Second.Change.Advise(Lifetime.Eternal, _ => result.Value = Compute());
    sources.Third.Change.Advise(Lifetime.Eternal, _ => result.Value = Compute());
    return result;
  }
}
