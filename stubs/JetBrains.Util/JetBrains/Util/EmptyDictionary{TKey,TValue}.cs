// Stand-in for the platform's shared empty dictionary.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JetBrains.Util
{
  public static class EmptyDictionary<TKey, TValue>
  {
    public static readonly IDictionary<TKey, TValue> Instance = new ReadOnlyDictionary<TKey, TValue>(new Dictionary<TKey, TValue>());

    public static readonly IReadOnlyDictionary<TKey, TValue> InstanceReadOnly = new ReadOnlyDictionary<TKey, TValue>(new Dictionary<TKey, TValue>());

    public static readonly IDictionary<TKey, TValue> InstanceDictionary = new ReadOnlyDictionary<TKey, TValue>(new Dictionary<TKey, TValue>());
  }
}
