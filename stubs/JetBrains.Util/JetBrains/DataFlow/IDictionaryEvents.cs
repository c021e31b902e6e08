// Stand-in for the platform's live dictionary whose subscribers see entries added and removed.
using System.Collections.Generic;

namespace JetBrains.DataFlow
{
  public interface IDictionaryEvents<TKey, TValue> : IDictionary<TKey, TValue>, ICollectionEvents<KeyValuePair<TKey, TValue>>
  {
  }
}
