// Stands in for the protocol framework's RdMap: a viewable dictionary kept equal on both ends, change by change.
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rd.Base;
using JetBrains.Rd.Util;
using JetBrains.Serialization;

namespace JetBrains.Rd.Impl
{
  /// <summary>Message: byte change kind, the key, then the new value for an add or update.</summary>
  public class RdMap<TK, TV> : RdReactiveBase, IViewableMap<TK, TV>
  {
    private readonly ViewableMap<TK, TV> myMap = new ViewableMap<TK, TV>();
    private readonly CtxReadDelegate<TK> myReadKey;
    private readonly CtxWriteDelegate<TK> myWriteKey;
    private readonly CtxReadDelegate<TV> myReadValue;
    private readonly CtxWriteDelegate<TV> myWriteValue;
    private bool myReceiving;

    public RdMap(CtxReadDelegate<TK> readKey, CtxWriteDelegate<TK> writeKey, CtxReadDelegate<TV> readValue, CtxWriteDelegate<TV> writeValue)
    {
      myReadKey = readKey;
      myWriteKey = writeKey;
      myReadValue = readValue;
      myWriteValue = writeValue;
    }

    public bool OptimizeNested { get; set; }

    /// <summary>Whether the entries may be sent from any thread; every thread may send here.</summary>
    public bool Async { get; set; }

    protected override void Init(Lifetime lifetime)
    {
      base.Init(lifetime);
      // The other end learns of a new entry before the entry's own members send their values.
      myMap.Advise(lifetime, e =>
      {
        if (myReceiving) return;
        if (e.Kind != AddUpdateRemove.Remove && e.NewValue is IRdBindable added && added.RdId.IsNil)
          added.Identify(Proto.Identities, Proto.Identities.Next(RdId));
        var ctx = SerializationContext;
        Proto.Wire.Send(RdId, writer =>
        {
          // No version or acknowledgement goes with a change here, unlike the framework's RdMap.
          // So if both ends change one key at once, each end applies the other's message last and
          // the two end with different values.
          writer.Write((byte)e.Kind);
          myWriteKey(ctx, writer, e.Key);
          if (e.Kind != AddUpdateRemove.Remove) myWriteValue(ctx, writer, e.NewValue);
        });
      });
      myMap.View(lifetime, (entryLifetime, key, value) =>
      {
        if (value is not IRdBindable bindable) return;
        if (!myReceiving && bindable.RdId.IsNil) bindable.Identify(Proto.Identities, Proto.Identities.Next(RdId));
        bindable.Bind(entryLifetime, this, $"[{key}]");
      });
    }

    protected override void OnWireReceived(UnsafeReader reader)
    {
      var kind = (AddUpdateRemove)reader.ReadByte();
      var key = myReadKey(SerializationContext, reader);
      myReceiving = true;
      try
      {
        if (kind == AddUpdateRemove.Remove) myMap.Remove(key);
        else myMap[key] = myReadValue(SerializationContext, reader);
      }
      finally
      {
        myReceiving = false;
      }
    }

    public void Advise(Lifetime lifetime, Action<MapEvent<TK, TV>> handler) => myMap.Advise(lifetime, handler);

    public TV this[TK key]
    {
      get => myMap[key];
      set => myMap[key] = value;
    }

    public ICollection<TK> Keys => myMap.Keys;

    public ICollection<TV> Values => myMap.Values;

    public int Count => myMap.Count;

    public bool IsReadOnly => false;

    public void Add(TK key, TV value) => myMap.Add(key, value);

    public bool Remove(TK key) => myMap.Remove(key);

    public void Clear() => myMap.Clear();

    public bool ContainsKey(TK key) => myMap.ContainsKey(key);

    public bool TryGetValue(TK key, out TV value) => myMap.TryGetValue(key, out value);

    void ICollection<KeyValuePair<TK, TV>>.Add(KeyValuePair<TK, TV> item) => Add(item.Key, item.Value);

    bool ICollection<KeyValuePair<TK, TV>>.Contains(KeyValuePair<TK, TV> item) => ((ICollection<KeyValuePair<TK, TV>>)myMap).Contains(item);

    void ICollection<KeyValuePair<TK, TV>>.CopyTo(KeyValuePair<TK, TV>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TK, TV>>)myMap).CopyTo(array, arrayIndex);

    bool ICollection<KeyValuePair<TK, TV>>.Remove(KeyValuePair<TK, TV> item) => ((ICollection<KeyValuePair<TK, TV>>)myMap).Remove(item);

    public IEnumerator<KeyValuePair<TK, TV>> GetEnumerator() => myMap.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public static RdMap<TK, TV> Read(SerializationCtx ctx, UnsafeReader reader, CtxReadDelegate<TK> readKey, CtxWriteDelegate<TK> writeKey, CtxReadDelegate<TV> readValue, CtxWriteDelegate<TV> writeValue) =>
      new RdMap<TK, TV>(readKey, writeKey, readValue, writeValue).WithId(RdId.Read(reader));

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, RdMap<TK, TV> map) => map.RdId.Write(writer);

    public override void Print(PrettyPrinter printer) => printer.Print($"RdMap `{Location}` ({Count} entries)");
  }
}
