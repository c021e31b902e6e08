// Stands in for the data-flow library's helpers that watch a property's value.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.DataFlow;

public static class DataFlowPropertyEx
{
  /// <summary>
  /// Runs the handler for each value, with a lifetime that ends when the value changes.
  /// </summary>
  public static void ForEachValue<T>(this IProperty<T> property, Lifetime lifetime, Action<Lifetime, T> handler)
  {
    var lifetimes = new SequentialLifetimes(lifetime);
    property.Change.Advise(lifetime, args =>
    {
      if (args.HasNew) handler(lifetimes.Next(), args.New);
    });
  }

  public static void ForEachValue_NotNull<T>(this IProperty<T> property, Lifetime lifetime, Action<Lifetime, T> handler) where T : class =>
    property.ForEachValue(lifetime, (lt, value) =>
    {
      if (value != null) handler(lt, value);
    });

  public static void WhenTrue(this IProperty<bool> property, Lifetime lifetime, Action<Lifetime> handler) =>
    property.ForEachValue(lifetime, (lt, value) =>
    {
      if (value) handler(lt);
    });

  public static void WhenFalse(this IProperty<bool> property, Lifetime lifetime, Action<Lifetime> handler) =>
    property.ForEachValue(lifetime, (lt, value) =>
    {
      if (!value) handler(lt);
    });

  public static void WhenNotNull<T>(this IProperty<T> property, Lifetime lifetime, Action<Lifetime, T> handler) where T : class =>
    property.ForEachValue_NotNull(lifetime, handler);

  public static IProperty<bool> MakeFlag_NotNull<T>(this IProperty<T> property) where T : class
  {
    var flag = new Property<bool>("NotNull", property.Value != null);
    property.Change.Advise(Lifetime.Eternal, args => flag.Value = args.New != null);
    return flag;
  }

  public static void SetValue<T>(this IProperty<T> property, T value) => property.Value = value;

  /// <summary>A property of a part of the source's value: a change on either side is written to the other.</summary>
  public static IProperty<TResult> SelectTwoWay<TSource, TResult>(this IProperty<TSource> source, Lifetime lifetime, Func<TSource, TResult> select,
    Func<TResult, TSource> back)
  {
    var result = new Property<TResult>("SelectTwoWay", select(source.Value));
    var updating = false;
    void Update(Action write)
    {
      if (updating) return;
      updating = true;
      try { write(); }
      finally { updating = false; }
    }
    source.Change.Advise_HasNew(lifetime, args => Update(() => result.Value = select(args.New)));
    result.Change.Advise_HasNew(lifetime, args => Update(() => source.Value = back(args.New)));
    return result;
  }

  /// <summary>
  /// Changes after the current value only. A handler that fits both forms (an anonymous method with no parameter list) takes this one.
  /// </summary>
  [System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
  public static void Advise_NoAcknowledgement<T>(this ISource<PropertyChangedEventArgs<T>> change, Lifetime lifetime, Action handler)
  {
    var acknowledged = false;
    change.Advise(lifetime, _ =>
    {
      if (acknowledged) handler();
    });
    acknowledged = true;
  }

#if NETCOREAPP
  // A parameterless anonymous method fits both forms: it means the one without the change.
  [System.Runtime.CompilerServices.OverloadResolutionPriority(-1)]
#endif
  public static void Advise_NoAcknowledgement<T>(this ISource<PropertyChangedEventArgs<T>> change, Lifetime lifetime, Action<PropertyChangedEventArgs<T>> handler)
  {
    var acknowledged = false;
    change.Advise(lifetime, args =>
    {
      if (acknowledged) handler(args);
    });
    acknowledged = true;
  }

  public static void Advise_HasNew<T>(this ISource<PropertyChangedEventArgs<T>> change, Lifetime lifetime, Action<PropertyChangedEventArgs<T>> handler) =>
    change.Advise(lifetime, args =>
    {
      if (args.HasNew) handler(args);
    });

  public static void Advise_NewNotNull<T>(this ISource<PropertyChangedEventArgs<T>> change, Lifetime lifetime, Action<PropertyChangedEventArgs<T>> handler) =>
    change.Advise(lifetime, args =>
    {
      if (args.HasNew && args.New != null) handler(args);
    });

  public static void Advise<T>(this ISource<PropertyChangedEventArgs<T>> change, Lifetime lifetime, Action handler) =>
    change.Advise(lifetime, _ => handler());

  public static void FlowInto<T>(this ISource<PropertyChangedEventArgs<T>> change, Lifetime lifetime, ISimpleSignal target) =>
    change.Advise(lifetime, _ => target.Fire());

  // The target takes the source's value now and follows it for the lifetime.
  public static void FlowInto<T>(this IProperty<T> source, Lifetime lifetime, IProperty<T> target)
  {
    target.Value = source.Value;
    source.Change.Advise(lifetime, args => target.Value = args.New);
  }

  // The target takes the source's value now and follows it for the lifetime; nothing flows back.
  public static void BindOneWay<T>(this IProperty<T> source, Lifetime lifetime, IViewableProperty<T> target) =>
    source.Change.Advise(lifetime, args =>
    {
      if (args.HasNew) target.Value = args.New;
    });

  public static void FlowInto(this ISource<Unit> source, Lifetime lifetime, ISimpleSignal target) => source.Advise(lifetime, _ => target.Fire());

  public static void Advise(this ISimpleSignal signal, Lifetime lifetime, Action handler) => signal.Advise(lifetime, _ => handler());

  public static void Advise_Add<T>(this ISource<AddRemoveEventArgs<T>> source, Lifetime lifetime, Action<AddRemoveEventArgs<T>> handler) =>
    source.Advise(lifetime, args =>
    {
      if (args.IsAdding) handler(args);
    });

  // Runs the handler on every addition and removal, whatever the item.
  public static void Advise<T>(this ISource<AddRemoveEventArgs<T>> source, Lifetime lifetime, Action handler) => source.Advise(lifetime, _ => handler());

  /// <summary>
  /// Runs the handler for each item, with a lifetime that ends when the item is removed.
  /// </summary>
  public static void ForEachItem<T>(this ICollectionEvents<T> collection, Lifetime lifetime, Action<Lifetime, T> handler)
  {
    var items = new System.Collections.Generic.Dictionary<object, LifetimeDefinition>();
    collection.AddRemove.Advise(lifetime, args =>
    {
      if (args.IsAdding)
      {
        var definition = lifetime.CreateNested();
        items[args.Value!] = definition;
        handler(definition.Lifetime, args.Value);
      }
      else if (items.Remove(args.Value!, out var definition)) definition.Terminate();
    });
  }

  public static void View<T>(this ICollectionEvents<T> collection, Lifetime lifetime, Action<Lifetime, T> handler) =>
    collection.ForEachItem(lifetime, handler);

  /// <summary>
  /// The target holds the source's items and follows its adds and removes for the lifetime; the items leave the
  /// target when the lifetime ends.
  /// </summary>
  public static void BridgeInto<T>(this ICollectionEvents<T> target, ICollectionEvents<T> source, Lifetime lifetime)
  {
    source.AddRemove.Advise(lifetime, args =>
    {
      if (args.IsAdding) target.Add(args.Value);
      else target.Remove(args.Value);
    });
    lifetime.OnTermination(() =>
    {
      foreach (var item in source) target.Remove(item);
    });
  }

  /// <summary>A property that holds the function of the source's value and follows it for the lifetime.</summary>
  public static IProperty<TResult> Select<T, TResult>(this IProperty<T> source, Lifetime lifetime, string id, Func<T, TResult> map)
  {
    var result = new Property<TResult>(id);
    source.Change.Advise(lifetime, args => result.Value = map(args.New));
    return result;
  }

  public static IProperty<bool> CreateIsNotEmpty<T>(this ICollectionEvents<T> collection, Lifetime lifetime)
  {
    var flag = new Property<bool>("IsNotEmpty", collection.Count > 0);
    collection.AddRemove.Advise(lifetime, _ => flag.Value = collection.Count > 0);
    return flag;
  }

  public static void LogChanges<T>(this IProperty<T> property, Lifetime lifetime, ILogger logger) =>
    property.Change.Advise(lifetime, args => logger.Trace($"{(property as Property<T>)?.Id} = {args.New}"));
}
