// Stands in for the reactive library's properties mapped from other properties, and two-way bindings between them.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public static class ViewablePropertyMapEx
  {
    public static IViewableProperty<TResult> Select<T, TResult>(this IReadonlyProperty<T> source, Lifetime lifetime, Func<T, TResult> map) =>
      source.Select(lifetime, string.Empty, map);

    public static IViewableProperty<TResult> Select<T, TResult>(this IReadonlyProperty<T> source, Lifetime lifetime, string id, Func<T, TResult> map)
    {
      var result = new ViewableProperty<TResult>(map(source.Value));
      source.Change.Advise(lifetime, value => result.Value = map(value));
      return result;
    }

    public static void FlowInto<T, TResult>(this IReadonlyProperty<T> source, Lifetime lifetime, IViewableProperty<TResult> target, Func<T, TResult> map)
    {
      target.Value = map(source.Value);
      source.Change.Advise(lifetime, value => target.Value = map(value));
    }

    /// <summary>The target takes the source's value now; after that a change on either side reaches the other.</summary>
    public static void BindRd<T>(this IViewableProperty<T> source, Lifetime lifetime, IViewableProperty<T> target)
    {
      target.Value = source.Value;
      source.Change.Advise(lifetime, value => { if (!Equals(target.Value, value)) target.Value = value; });
      target.Change.Advise(lifetime, value => { if (!Equals(source.Value, value)) source.Value = value; });
    }
  }
}
