/*
 * Stores values deduplicated by content. Each value is marshalled, and the Base64 text of its
 * bytes is the key of an in-memory index from value to id, kept beside the persistent map from id
 * to value. The index is rebuilt from the map on construction, and Persist, Update and Remove keep
 * the two in step under a lock on the map. Remove fires OnRemoved after the lock is released. The
 * cleaning enumerator walks a snapshot of the entries and removes those the predicate matches as
 * it goes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.PersistentMap;
using JetBrains.DataFlow;
using JetBrains.Serialization;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Storage.Impl.Util
{
  /// <summary>
  /// Values in a persistent map under ids from the id generator; an equal value (same stored bytes) keeps its
  /// first id, so persisting it again gives that id back.
  /// </summary>
  public class EntityStorage<TId, TValue> : IEntityStorage<TId, TValue> where TId : struct
  {
    private readonly IPersistentSortedMap<TId, TValue> myMap;
    private readonly IUnsafeMarshaller<TValue> myValueMarshaller;
    private readonly Func<TId> myNextId;
    /// <summary>
    /// Because the key is the Base64 of the marshalled bytes, values count as equal only when their
    /// stored bytes match, whatever their Equals says.
    /// </summary>
    private readonly Dictionary<string, TId> myIdsByValue = new Dictionary<string, TId>();
    /// <summary>
    /// Receives the id of each entry that Remove deletes, including removals made by the cleaning
    /// enumerator.
    /// </summary>
    private readonly Signal<TId> myOnRemoved = new Signal<TId>();

    public EntityStorage(IStorageScope scope, string mapId, IUnsafeMarshaller<TId> idMarshaller,
      IUnsafeMarshaller<TValue> valueMarshaller, Func<TId> nextId)
    {
      myMap = scope.GetMap(mapId, idMarshaller, valueMarshaller);
      myValueMarshaller = valueMarshaller;
      myNextId = nextId;
      // If two stored ids hold byte-equal values, the one enumerated later overwrites the index
      // entry and is the id Persist returns.
      foreach (var pair in myMap)
        myIdsByValue[Key(pair.Value)] = pair.Key;
    }

    private string Key(TValue value)
    {
      var writer = new UnsafeWriter();
      myValueMarshaller.Marshal(writer, value);
      // The same marshaller writes the map's values, so the index key matches the stored bytes
      // exactly.
      return Convert.ToBase64String(writer.ToArray());
    }

    public int Count => myMap.Count;

    public TId Persist(TValue value)
    {
      lock (myMap)
      {
        var key = Key(value);
        // An existing value returns its id without writing anything; only new values draw an id
        // from the generator.
        if (myIdsByValue.TryGetValue(key, out var id))
          return id;
        id = myNextId();
        myMap[id] = value;
        myIdsByValue.Add(key, id);
        return id;
      }
    }

    public TValue Load(TId id)
    {
      lock (myMap)
        return myMap[id];
    }

    public void Update(TId id, TValue value)
    {
      lock (myMap)
      {
        // The old value's index entry is dropped before the new value's bytes are pointed at this
        // id. If the new value equals one stored under another id, the index then points to this
        // id.
        if (myMap.TryGetValue(id, out var old))
          myIdsByValue.Remove(Key(old));
        myMap[id] = value;
        myIdsByValue[Key(value)] = id;
      }
    }

    public void Remove(TId id)
    {
      lock (myMap)
      {
        // An unknown id returns here, so nothing is removed and OnRemoved does not fire.
        if (!myMap.TryGetValue(id, out var value))
          return;
        myMap.Remove(id);
        myIdsByValue.Remove(Key(value));
      }
      // Fired after the lock is released, so handlers run without the map lock held.
      myOnRemoved.Fire(id);
    }

    public IKeyValueEnumerator<TId, TValue> GetCleaningEnumerator(Func<TId, bool> removeAllMatches)
    {
      List<KeyValuePair<TId, TValue>> entries;
      // Entries are copied under the lock, so removals made while the caller walks the snapshot do
      // not disturb the live map's enumeration.
      lock (myMap)
        entries = myMap.ToList();
      return new CleaningEnumerator(this, entries.GetEnumerator(), removeAllMatches);
    }

    public ISignal<TId> OnRemoved => myOnRemoved;

    private sealed class CleaningEnumerator : IKeyValueEnumerator<TId, TValue>
    {
      private readonly EntityStorage<TId, TValue> myStorage;
      private List<KeyValuePair<TId, TValue>>.Enumerator myEntries;
      private readonly Func<TId, bool> myRemoveAllMatches;

      public CleaningEnumerator(EntityStorage<TId, TValue> storage, List<KeyValuePair<TId, TValue>>.Enumerator entries,
        Func<TId, bool> removeAllMatches)
      {
        myStorage = storage;
        myEntries = entries;
        myRemoveAllMatches = removeAllMatches;
      }

      public bool MoveNext()
      {
        while (myEntries.MoveNext())
        {
          // A matched entry is removed and skipped; MoveNext returns at the next entry kept, so
          // callers see only survivors and the matched entries disappear as the walk passes them.
          if (!myRemoveAllMatches(myEntries.Current.Key))
            return true;
          myStorage.Remove(myEntries.Current.Key);
        }
        return false;
      }

      public KeyValuePair<TId, TValue> Current => myEntries.Current;
      object System.Collections.IEnumerator.Current => Current;
      /// <summary>
      /// Walking the snapshot again is not supported.
      /// </summary>
      public void Reset() => throw new NotSupportedException();
      public void Dispose() => myEntries.Dispose();
    }
  }
}
