// Stands in for the core library's reactive helpers that filter values or ask whether a property has one.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public static class ViewableFilterEx
  {
    /// <summary>Calls the handler only with the values that pass the filter.</summary>
    public static void Advise<T>(this ISource<T> source, Lifetime lifetime, Func<T, bool> filter, Action<T> handler) =>
      source.Advise(lifetime, value =>
      {
        if (filter(value)) handler(value);
      });

    public static bool HasValue<T>(this IReadonlyProperty<T> property) => property.Maybe.HasValue;
  }
}
