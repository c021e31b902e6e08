// Stands in for the host platform's type of a settings key field holding values by index.

namespace JetBrains.Application.Settings;

public interface IIndexedEntry<TKey, TValue>
{
  /// <summary>
  /// The value stored under the index, or the given default when none is.
  /// </summary>
  TValue Get(TKey key, TValue defaultValue);
}
