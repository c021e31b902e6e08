/*
 * Caches values keyed by an id struct that implements IId; Persist returns a value of the same
 * type.
 */
using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Impl.Util
{
  public interface IEntityCache<TId, TValue> where TId :struct, IId
  {
    TValue Persist(TValue value);
    TValue Get(TId id);
  }
}
