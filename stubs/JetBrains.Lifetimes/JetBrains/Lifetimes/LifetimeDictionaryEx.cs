// Stands in for the lifetimes library's dictionary entries that live as long as a lifetime.
using System.Collections.Generic;

namespace JetBrains.Lifetimes;

public static class LifetimeDictionaryEx
{
  public static void Add<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, Lifetime lifetime, TKey key, TValue value)
  {
    dictionary.Add(key, value);
    lifetime.OnTermination(() => dictionary.Remove(key));
  }
}
