// Stands in for the platform utilities' cache that holds its values weakly: a value stays findable while something else keeps it alive.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace JetBrains.Util
{
  public class StrongToWeakDictionary<TKey, TValue> where TValue : class
  {
    private readonly Dictionary<TKey, WeakReference<TValue>> myMap = new Dictionary<TKey, WeakReference<TValue>>();

    public StrongToWeakDictionary(Lifetime lifetime)
    {
      lifetime.OnTermination(myMap.Clear);
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
      value = null;
      return myMap.TryGetValue(key, out var reference) && reference.TryGetTarget(out value);
    }

    public void Add(TKey key, TValue value) => myMap[key] = new WeakReference<TValue>(value);
  }
}
