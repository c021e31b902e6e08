// Stands in for the protocol framework's RdList: a viewable list kept equal on both ends, change by change.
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
  /// <summary>Message: byte change kind, int index, then the new value for an add or update.</summary>
  public class RdList<T> : RdReactiveBase, IViewableList<T>
  {
    private readonly ViewableList<T> myList = new ViewableList<T>();
    private readonly CtxReadDelegate<T> myReadValue;
    private readonly CtxWriteDelegate<T> myWriteValue;
    private bool myReceiving;

    /// <summary>
    /// The nextVersion argument is ignored here. The framework's RdList stamps each change with a
    /// version taken from it and checks the versions it receives, so this stub sends changes with
    /// no version at all.
    /// </summary>
    public RdList(CtxReadDelegate<T> readValue, CtxWriteDelegate<T> writeValue, long nextVersion = 1L)
    {
      myReadValue = readValue;
      myWriteValue = writeValue;
    }

    public bool OptimizeNested { get; set; }

    protected override void Init(Lifetime lifetime)
    {
      base.Init(lifetime);
      var itemLifetimes = new List<LifetimeDefinition>();
      myList.Advise(lifetime, e =>
      {
        if (e.Kind != AddUpdateRemove.Add)
        {
          itemLifetimes[e.Index].Terminate();
          itemLifetimes.RemoveAt(e.Index);
        }
        // The other end learns of a new item before the item's own members send their values.
        if (e.Kind != AddUpdateRemove.Remove && e.NewValue is IRdBindable added && !myReceiving && added.RdId.IsNil)
          added.Identify(Proto.Identities, Proto.Identities.Next(RdId));
        if (!myReceiving)
        {
          var ctx = SerializationContext;
          Proto.Wire.Send(RdId, writer =>
          {
            writer.Write((byte)e.Kind);
            writer.Write(e.Index);
            if (e.Kind != AddUpdateRemove.Remove) myWriteValue(ctx, writer, e.NewValue);
          });
        }
        if (e.Kind != AddUpdateRemove.Remove)
        {
          var definition = lifetime.CreateNested();
          itemLifetimes.Insert(e.Index, definition);
          if (e.NewValue is IRdBindable bindable) bindable.Bind(definition.Lifetime, this, $"[{e.Index}]");
        }
      });
    }

    protected override void OnWireReceived(UnsafeReader reader)
    {
      var kind = (AddUpdateRemove)reader.ReadByte();
      var index = reader.ReadInt();
      var value = kind == AddUpdateRemove.Remove ? default : myReadValue(SerializationContext, reader);
      myReceiving = true;
      try
      {
        switch (kind)
        {
          case AddUpdateRemove.Add: myList.Insert(Math.Min(index, myList.Count), value); break;
          case AddUpdateRemove.Update: myList[index] = value; break;
          default: myList.RemoveAt(index); break;
        }
      }
      finally
      {
        myReceiving = false;
      }
    }

    public void Advise(Lifetime lifetime, Action<ListEvent<T>> handler) => myList.Advise(lifetime, handler);

    public T this[int index]
    {
      get => myList[index];
      set => myList[index] = value;
    }

    public int Count => myList.Count;

    public bool IsReadOnly => false;

    public void Add(T item) => myList.Add(item);

    public void Insert(int index, T item) => myList.Insert(index, item);

    public void RemoveAt(int index) => myList.RemoveAt(index);

    public bool Remove(T item) => myList.Remove(item);

    public void Clear() => myList.Clear();

    public int IndexOf(T item) => myList.IndexOf(item);

    public bool Contains(T item) => myList.Contains(item);

    public void CopyTo(T[] array, int arrayIndex) => myList.CopyTo(array, arrayIndex);

    public IEnumerator<T> GetEnumerator() => myList.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Only the id travels here. The framework's RdList also writes and reads its next version, so
    /// a list this stub writes cannot be read by the framework's list, or the other way round.
    /// </summary>
    public static RdList<T> Read(SerializationCtx ctx, UnsafeReader reader, CtxReadDelegate<T> readValue, CtxWriteDelegate<T> writeValue) =>
      new RdList<T>(readValue, writeValue).WithId(RdId.Read(reader));

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, RdList<T> list) => list.RdId.Write(writer);

    public override void Print(PrettyPrinter printer) => myList.PrintEx(printer);
  }
}
