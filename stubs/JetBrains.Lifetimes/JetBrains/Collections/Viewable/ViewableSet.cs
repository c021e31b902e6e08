// Stands in for the viewable-collections library's set whose items can be watched with a lifetime each.
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public class ViewableSet<T> : IViewableSet<T> where T : notnull
  {
    private readonly Dictionary<T, List<LifetimeDefinition>> myItems = new();
    private readonly List<(Lifetime Lifetime, Action<Lifetime, T> Handler)> myViewers = new();

    public bool Add(T item)
    {
      if (myItems.ContainsKey(item)) return false;
      var definitions = myItems[item] = new List<LifetimeDefinition>();
      foreach (var (lifetime, handler) in myViewers.ToArray())
        if (lifetime.IsAlive) Show(lifetime, handler, item, definitions);
      return true;
    }

    public bool Remove(T item)
    {
      if (!myItems.Remove(item, out var definitions)) return false;
      foreach (var definition in definitions) definition.Terminate();
      return true;
    }

    public void View(Lifetime lifetime, Action<Lifetime, T> handler)
    {
      myViewers.Add((lifetime, handler));
      foreach (var (item, definitions) in myItems) Show(lifetime, handler, item, definitions);
    }

    private static void Show(Lifetime lifetime, Action<Lifetime, T> handler, T item, List<LifetimeDefinition> definitions)
    {
      var definition = lifetime.CreateNested();
      definitions.Add(definition);
      handler(definition.Lifetime, item);
    }

    public IEnumerator<T> GetEnumerator() => myItems.Keys.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
