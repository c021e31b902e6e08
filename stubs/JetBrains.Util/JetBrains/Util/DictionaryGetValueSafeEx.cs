// Stands in for the platform's dictionary lookup that answers default when the key is missing.
using System.Collections.Generic;

namespace JetBrains.Util;

public static class DictionaryGetValueSafeEx
{
  public static TValue? GetValueSafe<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) =>
    key != null && dictionary.TryGetValue(key, out var value) ? value : default;
}
