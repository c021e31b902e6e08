// Stands in for the protocol framework's SerializersEx: builds readers and writers of lists and nullable values from element ones.
using System.Collections.Generic;

namespace JetBrains.Rd.Impl
{
  public static class SerializersEx
  {
    public static CtxReadDelegate<List<T>> List<T>(this CtxReadDelegate<T> itemReader) => (ctx, reader) =>
    {
      var count = reader.ReadInt();
      if (count < 0) return null;
      var list = new List<T>(count);
      for (var i = 0; i < count; i++) list.Add(itemReader(ctx, reader));
      return list;
    };

    public static CtxWriteDelegate<List<T>> List<T>(this CtxWriteDelegate<T> itemWriter) => (ctx, writer, value) =>
    {
      if (value == null)
      {
        writer.Write(-1);
        return;
      }
      writer.Write(value.Count);
      foreach (var item in value) itemWriter(ctx, writer, item);
    };

    public static CtxReadDelegate<T> NullableClass<T>(this CtxReadDelegate<T> reader) where T : class =>
      (ctx, r) => r.ReadBool() ? reader(ctx, r) : null;

    public static CtxWriteDelegate<T> NullableClass<T>(this CtxWriteDelegate<T> writer) where T : class => (ctx, w, value) =>
    {
      w.Write(value != null);
      if (value != null) writer(ctx, w, value);
    };

    public static CtxReadDelegate<T?> NullableStruct<T>(this CtxReadDelegate<T> reader) where T : struct =>
      (ctx, r) => r.ReadBool() ? reader(ctx, r) : null;

    public static CtxWriteDelegate<T?> NullableStruct<T>(this CtxWriteDelegate<T> writer) where T : struct => (ctx, w, value) =>
    {
      w.Write(value.HasValue);
      if (value.HasValue) writer(ctx, w, value.Value);
    };
  }
}
