/*
 * Stores entities by id. Persist returns the TId of the stored value, Load and Remove work by id,
 * and Count reports the size. A cleaning enumerator is driven by a predicate, and OnRemoved
 * signals the removed ids.
 */
using System;
using JetBrains.Application.PersistentMap;
using JetBrains.DataFlow;

namespace DPA.Core.Storage.Impl.Util
{
  public interface IEntityStorage<TId, TValue> where TId : struct
  {
    int Count { get; }
    TId Persist(TValue value);
    TValue Load(TId id);
    void Remove(TId id);
    IKeyValueEnumerator<TId, TValue> GetCleaningEnumerator(Func<TId, bool> removeAllMatches);
    ISignal<TId> OnRemoved { get; }
  }
}
