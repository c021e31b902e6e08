// Stand-in for the platform's dictionary lookup that answers null for a missing key.
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class DictionaryTryGetValueEx
  {
    public static TValue TryGetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) where TValue : class =>
      dictionary.TryGetValue(key, out var value) ? value : null;
  }
}
