// Stands in for the data-flow library's two-way binding of properties of different types.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow;

public static class PropertyBindEx
{
  /// <summary>The target takes the source's value now; after that a change on either side is converted to the other, once.</summary>
  public static void Bind<TSource, TTarget>(this IProperty<TSource> source, Lifetime lifetime, IProperty<TTarget> target,
    Func<TSource, TTarget> convert, Func<TTarget, TSource> convertBack)
  {
    var updating = false;
    void Update(Action action)
    {
      if (updating) return;
      updating = true;
      try { action(); }
      finally { updating = false; }
    }

    source.Change.Advise(lifetime, args => Update(() => target.Value = convert(args.New)));
    target.Change.Advise(lifetime, args => Update(() => source.Value = convertBack(args.New)));
  }
}
