// Stands in for the platform's enumerator over the entries of a persistent map.
using System.Collections.Generic;

namespace JetBrains.Application.PersistentMap
{
  public interface IKeyValueEnumerator<TKey, TValue> : IEnumerator<KeyValuePair<TKey, TValue>>
  {
  }
}
