// Stands in for the protocol framework's bridge between protocol (viewable) properties and data-flow properties.
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Platform.RdFramework.Util
{
  public static class PropertyBridgeEx
  {
    /// <summary>The target takes the source's value now and on each change, for the lifetime.</summary>
    public static void FlowInto<T>(this IViewableProperty<T> source, Lifetime lifetime, IProperty<T> target) =>
      source.Advise(lifetime, value => target.Value = value);

    /// <summary>The target takes the converted source value now and on each change, for the lifetime.</summary>
    public static void FlowInto<TSource, TTarget>(this IViewableProperty<TSource> source, Lifetime lifetime, IProperty<TTarget> target,
      System.Func<TSource, TTarget> convert) =>
      source.Advise(lifetime, value => target.Value = convert(value));

    /// <summary>The target takes the data-flow source's value now and on each change, for the lifetime.</summary>
    public static void FlowInto<T>(this IProperty<T> source, Lifetime lifetime, IViewableProperty<T> target) =>
      source.BindOneWay(lifetime, target);

    /// <summary>The target takes the data-flow source's converted value now and on each change, for the lifetime.</summary>
    public static void FlowInto<TSource, TTarget>(this IProperty<TSource> source, Lifetime lifetime, IViewableProperty<TTarget> target,
      System.Func<TSource, TTarget> convert) =>
      source.Change.Advise(lifetime, args =>
      {
        if (args.HasNew) target.Value = convert(args.New);
      });

    /// <summary>A data-flow property with the given id that follows the source's value.</summary>
    public static IProperty<T> AsIProperty<T>(this IViewableProperty<T> source, string id)
    {
      var property = new Property<T>(id);
      source.FlowInto(Lifetime.Eternal, property);
      return property;
    }
  }
}
