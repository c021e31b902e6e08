// Stand-in for the platform's dictionary lookup that answers null for a missing key, for values of a structure type.
using System.Collections.Generic;

namespace JetBrains.Util
{
  public static class DictionaryTryGetStructValueEx
  {
    public static TValue? TryGetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) where TValue : struct =>
      dictionary.TryGetValue(key, out var value) ? value : null;
  }
}
