// Stands in for the lifetimes library's reactive helpers called by their class name: the composition of two properties.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public static class ReactiveEx
  {
    public static IReadonlyProperty<TResult> Compose<T1, T2, TResult>(IReadonlyProperty<T1> first, Lifetime lifetime,
      IReadonlyProperty<T2> second, Func<T1, T2, TResult> compose) => first.Compose(lifetime, second, compose);
  }
}
