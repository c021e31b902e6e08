// Stands in for the lifetimes library's composition of two properties: the result follows both while the lifetime lives.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public static class ViewableComposeEx
  {
    public static IReadonlyProperty<TResult> Compose<T1, T2, TResult>(this IReadonlyProperty<T1> first, Lifetime lifetime,
      IReadonlyProperty<T2> second, Func<T1, T2, TResult> compose)
    {
      var result = new ViewableProperty<TResult>();
      void Update()
      {
        if (first.Maybe.HasValue && second.Maybe.HasValue)
          result.Value = compose(first.Maybe.Value, second.Maybe.Value);
      }
      first.Advise(lifetime, _ => Update());
      second.Advise(lifetime, _ => Update());
      return result;
    }
  }
}
