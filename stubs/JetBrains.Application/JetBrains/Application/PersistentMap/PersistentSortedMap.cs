// Stands in for the platform's persistent sorted map: loads its file when opened, writes it back on Flush.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using JetBrains.Serialization;
using JetBrains.Util.PersistentMap;

namespace JetBrains.Application.PersistentMap
{
  public class PersistentSortedMap<TKey, TValue> : IPersistentSortedMap<TKey, TValue>
  {
    private readonly string myPath;
    private readonly IUnsafeMarshaller<TKey> myKeyMarshaller;
    private readonly IUnsafeMarshaller<TValue> myValueMarshaller;
    private readonly SortedDictionary<TKey, TValue> myMap;

    public PersistentSortedMap(string path, IUnsafeMarshaller<TKey> keyMarshaller, IUnsafeMarshaller<TValue> valueMarshaller)
    {
      myPath = path;
      myKeyMarshaller = keyMarshaller;
      myValueMarshaller = valueMarshaller;
      // Keys that don't compare themselves are ordered by their marshalled bytes.
      myMap = typeof(System.IComparable<TKey>).IsAssignableFrom(typeof(TKey)) || typeof(System.IComparable).IsAssignableFrom(typeof(TKey))
        ? new SortedDictionary<TKey, TValue>()
        : new SortedDictionary<TKey, TValue>(Comparer<TKey>.Create((l, r) => Bytes(l).AsSpan().SequenceCompareTo(Bytes(r))));
      if (!File.Exists(path)) return;
      var data = File.ReadAllBytes(path);
      var reader = new UnsafeReader(data);
      var count = reader.ReadInt();
      for (var i = 0; i < count; i++)
      {
        var key = keyMarshaller.Unmarshal(reader);
        myMap[key] = valueMarshaller == null ? default : valueMarshaller.Unmarshal(reader);
      }
    }

    private byte[] Bytes(TKey key)
    {
      var writer = new UnsafeWriter();
      myKeyMarshaller.Marshal(writer, key);
      return writer.ToArray();
    }

    public TValue this[TKey key]
    {
      get => myMap[key];
      set => myMap[key] = value;
    }

    public bool TryGetValue(TKey key, out TValue value) => myMap.TryGetValue(key, out value);
    public bool ContainsKey(TKey key) => myMap.ContainsKey(key);
    public bool Remove(TKey key) => myMap.Remove(key);
    public int Count => myMap.Count;

    public void Flush()
    {
      var writer = new UnsafeWriter();
      writer.Write(myMap.Count);
      foreach (var pair in myMap)
      {
        myKeyMarshaller.Marshal(writer, pair.Key);
        myValueMarshaller?.Marshal(writer, pair.Value);
      }
      Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(myPath))!);
      File.WriteAllBytes(myPath, writer.ToArray());
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => myMap.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
