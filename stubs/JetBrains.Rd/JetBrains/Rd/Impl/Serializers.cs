// Stands in for the protocol framework's Serializers: readers and writers of the primitive types, and the registry of polymorphic types by name.
using System;
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Serialization;

namespace JetBrains.Rd.Impl
{
  public class Serializers : ISerializers
  {
    private readonly object myLock = new object();
    private readonly HashSet<Type> myToplevels = new HashSet<Type>();
    private readonly Dictionary<Type, long> myTypeIds = new Dictionary<Type, long>();
    private readonly Dictionary<long, Func<SerializationCtx, UnsafeReader, object>> myReaders = new Dictionary<long, Func<SerializationCtx, UnsafeReader, object>>();
    private readonly Dictionary<long, Action<SerializationCtx, UnsafeWriter, object>> myWriters = new Dictionary<long, Action<SerializationCtx, UnsafeWriter, object>>();

    public static readonly CtxReadDelegate<Unit> ReadVoid = (ctx, reader) => Unit.Instance;
    public static readonly CtxWriteDelegate<Unit> WriteVoid = (ctx, writer, value) => { };
    public static readonly CtxReadDelegate<bool> ReadBool = (ctx, reader) => reader.ReadBool();
    public static readonly CtxWriteDelegate<bool> WriteBool = (ctx, writer, value) => writer.Write(value);
    public static readonly CtxReadDelegate<int> ReadInt = (ctx, reader) => reader.ReadInt();
    public static readonly CtxWriteDelegate<int> WriteInt = (ctx, writer, value) => writer.Write(value);
    public static readonly CtxReadDelegate<long> ReadLong = (ctx, reader) => reader.ReadLong();
    public static readonly CtxWriteDelegate<long> WriteLong = (ctx, writer, value) => writer.Write(value);
    public static readonly CtxReadDelegate<float> ReadFloat = (ctx, reader) => reader.ReadFloat();
    public static readonly CtxWriteDelegate<float> WriteFloat = (ctx, writer, value) => writer.Write(value);
    public static readonly CtxReadDelegate<double> ReadDouble = (ctx, reader) => reader.ReadDouble();
    public static readonly CtxWriteDelegate<double> WriteDouble = (ctx, writer, value) => writer.Write(value);
    public static readonly CtxReadDelegate<string> ReadString = (ctx, reader) => reader.ReadString();
    public static readonly CtxWriteDelegate<string> WriteString = (ctx, writer, value) => writer.Write(value);

    public static T ReadEnum<T>(SerializationCtx ctx, UnsafeReader reader) where T : struct, Enum =>
      (T)Enum.ToObject(typeof(T), reader.ReadLong());

    public static void WriteEnum<T>(SerializationCtx ctx, UnsafeWriter writer, T value) where T : struct, Enum =>
      writer.Write(Convert.ToInt64(value));

    public void RegisterToplevelOnce(Type toplevelType, Action<ISerializers> registerDeclaredTypesSerializers)
    {
      lock (myLock)
        if (!myToplevels.Add(toplevelType)) return;
      registerDeclaredTypesSerializers(this);
    }

    public void Register<T>(CtxReadDelegate<T> reader, CtxWriteDelegate<T> writer, long? predefinedType = null)
    {
      var id = predefinedType ?? new RdId(0).Mix(typeof(T).FullName).Value;
      lock (myLock)
      {
        myTypeIds[typeof(T)] = id;
        myReaders[id] = (ctx, r) => reader(ctx, r);
        myWriters[id] = (ctx, w, value) => writer(ctx, w, (T)value);
      }
    }

    /// <summary>Polymorphic value: registered type id (0 for null), then the value written by that type's writer.</summary>
    public T Read<T>(SerializationCtx ctx, UnsafeReader reader)
    {
      var id = reader.ReadLong();
      if (id == 0) return default;
      Func<SerializationCtx, UnsafeReader, object> read;
      lock (myLock)
        if (!myReaders.TryGetValue(id, out read))
          throw new InvalidOperationException($"No type registered for id {id} while reading {typeof(T).Name}");
      return (T)read(ctx, reader);
    }

    public void Write<T>(SerializationCtx ctx, UnsafeWriter writer, T value)
    {
      if (value == null)
      {
        writer.Write(0L);
        return;
      }
      long id;
      Action<SerializationCtx, UnsafeWriter, object> write;
      lock (myLock)
      {
        if (!myTypeIds.TryGetValue(value.GetType(), out id))
          throw new InvalidOperationException($"Type {value.GetType().FullName} is not registered");
        write = myWriters[id];
      }
      writer.Write(id);
      write(ctx, writer, value);
    }
  }
}
