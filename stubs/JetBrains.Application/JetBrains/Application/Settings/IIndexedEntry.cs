// Stands in for the host platform's type of a settings key field holding values by index.

namespace JetBrains.Application.Settings;

public interface IIndexedEntry<TKey, TValue>
{
}
