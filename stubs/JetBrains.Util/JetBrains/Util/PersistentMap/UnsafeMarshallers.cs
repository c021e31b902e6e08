// Stands in for the platform's ready-made marshallers of plain values.
using System;
using JetBrains.Serialization;

namespace JetBrains.Util.PersistentMap
{
  public static class UnsafeMarshallers
  {
    public static readonly IUnsafeMarshaller<long> LongMarshaller =
      new Marshaller<long>((w, v) => w.Write(v), r => r.ReadLong());

    public static readonly IUnsafeMarshaller<string> UnicodeStringMarshaller =
      new Marshaller<string>((w, v) => w.Write(v), r => r.ReadString());

    private class Marshaller<T> : IUnsafeMarshaller<T>
    {
      private readonly Action<UnsafeWriter, T> myWrite;
      private readonly Func<UnsafeReader, T> myRead;

      public Marshaller(Action<UnsafeWriter, T> write, Func<UnsafeReader, T> read)
      {
        myWrite = write;
        myRead = read;
      }

      public void Marshal(UnsafeWriter writer, T value) => myWrite(writer, value);
      public T Unmarshal(UnsafeReader reader) => myRead(reader);
    }
  }
}
