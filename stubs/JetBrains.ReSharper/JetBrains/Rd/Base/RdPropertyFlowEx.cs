// Stands in for the IDE's helpers that carry backend properties into protocol properties and set protocol properties.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Rd.Base;

public static class RdPropertyFlowEx
{
  public static void FlowIntoRd<T>(this IProperty<T> source, Lifetime lifetime, IViewableProperty<T> target) => source.FlowIntoRd(lifetime, target, value => value);

  public static void FlowIntoRd<T, TR>(this IProperty<T> source, Lifetime lifetime, IViewableProperty<TR> target, Func<T, TR> map) =>
    source.Change.Advise(lifetime, args =>
    {
      if (args.HasNew) target.Value = map(args.New);
    });

  public static void SetValue<T>(this IViewableProperty<T> property, T value) => property.Value = value;
}
