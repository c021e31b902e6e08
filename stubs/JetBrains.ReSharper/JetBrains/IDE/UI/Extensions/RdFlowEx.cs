// Stands in for the IDE's binding of a property to a UI model property.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.IDE.UI.Extensions;

public static class RdFlowEx
{
  // The target follows the source for the lifetime.
  public static void FlowIntoRd<T>(this IProperty<T> source, Lifetime lifetime, IProperty<T> target) =>
    source.Change.Advise(lifetime, args => target.Value = args.New);

  public static void FlowIntoRd<T>(this IViewableProperty<T> source, Lifetime lifetime, IViewableProperty<T> target) =>
    source.FlowInto(lifetime, target);

  // The target (any protocol or viewable property) takes the source's value, mapped, on each change; the target's own
  // type keeps these apart from the protocol helpers' overloads where both namespaces are imported.
  public static void FlowIntoRd<T, TTarget>(this IProperty<T> source, Lifetime lifetime, TTarget target)
    where TTarget : IViewableProperty<T> => source.FlowIntoRd(lifetime, target, value => value);

  public static void FlowIntoRd<T, TR, TTarget>(this IProperty<T> source, Lifetime lifetime, TTarget target, Func<T, TR> map)
    where TTarget : IViewableProperty<TR>
    => JetBrains.Platform.RdFramework.Util.PropertyBridgeEx.FlowInto(source, lifetime, target, map);

  // A change on either side reaches the other; the class-typed source keeps this apart from the viewable library's own.
  public static void BindRd<T>(this ViewableProperty<T> source, Lifetime lifetime, IViewableProperty<T> target) =>
    ViewablePropertyMapEx.BindRd(source, lifetime, target);
}
