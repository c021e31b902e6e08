// Stands in for the protocol framework's SerializerPair: the untyped reader and writer of one type.
using System;
using JetBrains.Serialization;

namespace JetBrains.Rd.Reflection
{
  public sealed class SerializerPair
  {
    public SerializerPair(Func<SerializationCtx, UnsafeReader, object> reader, Action<SerializationCtx, UnsafeWriter, object> writer)
    {
      Reader = reader;
      Writer = writer;
    }

    public Func<SerializationCtx, UnsafeReader, object> Reader { get; }

    public Action<SerializationCtx, UnsafeWriter, object> Writer { get; }
  }
}
