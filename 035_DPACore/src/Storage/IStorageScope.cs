/*
 * Opens a persistent sorted map by string id, with a key marshaller and an optional value
 * marshaller. Type verification stays on unless verifyTypes is passed as false.
 */
using JetBrains.Annotations;
using JetBrains.Application.PersistentMap;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Storage
{
  public interface IStorageScope
  {
    [NotNull]
    IPersistentSortedMap<TKey,TValue> GetMap<TKey,TValue>([NotNull] string mapId,
      [NotNull] IUnsafeMarshaller<TKey> keyMarshaller,
      [CanBeNull] IUnsafeMarshaller<TValue> valueMarshaller,
      bool verifyTypes = true
    );
  }
}
