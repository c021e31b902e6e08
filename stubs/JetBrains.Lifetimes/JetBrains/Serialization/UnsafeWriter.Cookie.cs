// Stands in for the serialization library's writer cookie: a writer handed out for one serialization, read back when done.
using System;

namespace JetBrains.Serialization
{
  public partial class UnsafeWriter
  {
    public static Cookie NewThreadLocalWriter() => new Cookie(new UnsafeWriter());

    public readonly struct Cookie : IDisposable
    {
      public Cookie(UnsafeWriter writer) => Writer = writer;

      public UnsafeWriter Writer { get; }

      public int Count => Writer.Count;

      public void CopyTo(byte[] destination, int offset) => Writer.ToArray().CopyTo(destination, offset);

      public void Dispose()
      {
      }
    }
  }
}
