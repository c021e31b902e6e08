// Stands in for the data-flow library's binding of a property to a viewable property.
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable;

public static class PropertyBindViewableEx
{
  /// <summary>The target takes the source's value now and on every change.</summary>
  public static void Bind<T>(this IProperty<T> source, Lifetime lifetime, IViewableProperty<T> target) =>
    source.Change.Advise(lifetime, args => target.Value = args.New);
}
