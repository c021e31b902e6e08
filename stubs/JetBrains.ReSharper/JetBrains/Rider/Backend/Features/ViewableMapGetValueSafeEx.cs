// Stands in for the IDE's lookup in a protocol map that answers default when the key is missing.
using JetBrains.Collections.Viewable;

namespace JetBrains.Rider.Backend.Features;

public static class ViewableMapGetValueSafeEx
{
  public static TValue? GetValueSafe<TKey, TValue>(this IViewableMap<TKey, TValue> map, TKey key) =>
    key != null && map.TryGetValue(key, out var value) ? value : default;
}
