// Stands in for the viewable-collections library's reactive extensions: one-shot and filtered watching, views with a lifetime per value or item, flowing one source into another.
using System;
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public static class ViewableEx
  {
    public static void Fire(this ISignal<Unit> signal) => signal.Fire(Unit.Instance);

    public static void Advise(this ISource<Unit> source, Lifetime lifetime, Action handler) => source.Advise(lifetime, _ => handler());

    public static void AdviseOnce<T>(this ISource<T> source, Lifetime lifetime, Action<T> handler)
    {
      var definition = lifetime.CreateNested();
      source.Advise(definition.Lifetime, value =>
      {
        if (definition.Lifetime.IsNotAlive) return;
        definition.Terminate();
        handler(value);
      });
    }

    /// <summary>Watches until <paramref name="handler"/> returns true.</summary>
    public static void AdviseUntil<T>(this ISource<T> source, Lifetime lifetime, Func<T, bool> handler)
    {
      var definition = lifetime.CreateNested();
      source.Advise(definition.Lifetime, value =>
      {
        if (definition.Lifetime.IsAlive && handler(value)) definition.Terminate();
      });
    }

    public static void AdviseNotNull<T>(this ISource<T> source, Lifetime lifetime, Action<T> handler) where T : class =>
      source.Advise(lifetime, value =>
      {
        if (value != null) handler(value);
      });

    public static void AdviseNotNull<T>(this ISource<T?> source, Lifetime lifetime, Action<T> handler) where T : struct =>
      source.Advise(lifetime, value => { if (value.HasValue) handler(value.Value); });

    /// <summary>Each value gets a lifetime that ends when the next value comes.</summary>
    public static void View<T>(this IReadonlyProperty<T> property, Lifetime lifetime, Action<Lifetime, T> handler)
    {
      var sequence = new SequentialLifetimes(lifetime);
      property.Advise(lifetime, value => handler(sequence.Next(), value));
    }

    /// <summary>As View, for the values that are not null.</summary>
    public static void ViewNotNull<T>(this IReadonlyProperty<T> property, Lifetime lifetime, Action<Lifetime, T> handler) where T : class =>
      property.WhenNotNull(lifetime, handler);

    public static void WhenTrue(this IReadonlyProperty<bool> property, Lifetime lifetime, Action<Lifetime> handler) =>
      property.View(lifetime, (valueLifetime, value) =>
      {
        if (value) handler(valueLifetime);
      });

    public static void WhenTrueOnce(this IReadonlyProperty<bool> property, Lifetime lifetime, Action handler) =>
      property.AdviseUntil(lifetime, value =>
      {
        if (value) handler();
        return value;
      });

    public static void WhenFalse(this IReadonlyProperty<bool> property, Lifetime lifetime, Action<Lifetime> handler) =>
      property.View(lifetime, (valueLifetime, value) =>
      {
        if (!value) handler(valueLifetime);
      });

    public static void WhenNotNull<T>(this IReadonlyProperty<T> property, Lifetime lifetime, Action<Lifetime, T> handler) where T : class =>
      property.View(lifetime, (valueLifetime, value) =>
      {
        if (value != null) handler(valueLifetime, value);
      });

    /// <summary>Each item gets a lifetime that ends when it leaves the list.</summary>
    public static void View<T>(this IViewableList<T> list, Lifetime lifetime, Action<Lifetime, int, T> handler)
    {
      var itemLifetimes = new List<LifetimeDefinition>();
      list.Advise(lifetime, e =>
      {
        if (e.Kind != AddUpdateRemove.Add)
        {
          itemLifetimes[e.Index].Terminate();
          itemLifetimes.RemoveAt(e.Index);
        }
        if (e.Kind == AddUpdateRemove.Remove) return;
        var definition = lifetime.CreateNested();
        itemLifetimes.Insert(e.Index, definition);
        handler(definition.Lifetime, e.Index, e.NewValue);
      });
    }

    /// <summary>Each entry gets a lifetime that ends when its key is removed or given another value.</summary>
    public static void View<TK, TV>(this IViewableMap<TK, TV> map, Lifetime lifetime, Action<Lifetime, TK, TV> handler)
    {
      var entryLifetimes = new Dictionary<TK, LifetimeDefinition>();
      map.Advise(lifetime, e =>
      {
        if (entryLifetimes.Remove(e.Key, out var previous)) previous.Terminate();
        if (e.Kind == AddUpdateRemove.Remove) return;
        var definition = lifetime.CreateNested();
        entryLifetimes[e.Key] = definition;
        handler(definition.Lifetime, e.Key, e.NewValue);
      });
    }

    public static void Set<T>(this IViewableProperty<T> property, T value) => property.Value = value;

    public static void FlowInto<T>(this ISource<T> source, Lifetime lifetime, ISignal<T> target) => source.Advise(lifetime, target.Fire);

    public static void FlowInto<T>(this ISource<T> source, Lifetime lifetime, IViewableProperty<T> target) =>
      source.Advise(lifetime, value => target.Value = value);
  }
}
