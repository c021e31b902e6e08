// Stands in for the IDE's binding of a property to a UI model property.
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.IDE.UI.Extensions;

public static class RdFlowEx
{
  // The target follows the source for the lifetime.
  public static void FlowIntoRd<T>(this IProperty<T> source, Lifetime lifetime, IProperty<T> target) =>
    source.Change.Advise(lifetime, args => target.Value = args.New);

  // Into a UI model's own property; taken over the protocol helpers' IViewableProperty form where both are imported.
  public static void FlowIntoRd<T>(this IProperty<T> source, Lifetime lifetime, ViewableProperty<T> target) =>
    source.FlowIntoRd(lifetime, target, value => value);

  public static void FlowIntoRd<T, TR>(this IProperty<T> source, Lifetime lifetime, ViewableProperty<TR> target, System.Func<T, TR> map) =>
    source.Change.Advise(lifetime, args => target.Value = map(args.New));

  public static void FlowIntoRd<T>(this IViewableProperty<T> source, Lifetime lifetime, IViewableProperty<T> target) =>
    source.FlowInto(lifetime, target);
}
