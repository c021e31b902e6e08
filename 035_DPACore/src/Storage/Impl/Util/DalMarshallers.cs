/*
 * Builds the marshallers used by the entity storages. An unmanaged value is written as its raw
 * in-memory bytes, one byte at a time, and an array as an int length followed by each element's
 * bytes. Composite entities are written field by field through the Marshaller adapter, and each
 * reader must take the fields in the same order its writer emits them. The bytes follow the
 * struct's memory layout and the machine's byte order, so changing a stored struct's fields
 * changes what its stored bytes mean.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Storage.Dal;
using JetBrains.Serialization;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Storage.Impl.Util
{
  /// <summary>
  /// Marshallers of the stored entities: plain values as their bytes, the ones holding arrays field by field.
  /// </summary>
  public static class DalMarshallers
  {
    /// <summary>
    /// Each call creates a new marshaller that copies a plain struct's bytes verbatim.
    /// </summary>
    public static IUnsafeMarshaller<T> Unmanaged<T>() where T : unmanaged => new UnmanagedMarshaller<T>();

    /// <summary>
    /// A stack trace is written as just its frame id array.
    /// </summary>
    public static readonly IUnsafeMarshaller<DalStackTrace> StackTrace = new Marshaller<DalStackTrace>(
      (w, v) => WriteArray(w, v.StackFrames), r => new DalStackTrace(ReadArray<StackFrameId>(r)));

    public static readonly IUnsafeMarshaller<IssueId[]> IssueIds = new Marshaller<IssueId[]>(WriteArray, ReadArray<IssueId>);

    /// <summary>
    /// The positions array goes first, then the document id; the reader takes them in that order.
    /// </summary>
    public static readonly IUnsafeMarshaller<DalSequencePoint> SequencePoint = new Marshaller<DalSequencePoint>(
      (w, v) => { WriteArray(w, v.DocumentPositions); Write(w, v.DocumentId); },
      r => new DalSequencePoint(ReadArray<DocumentPosition>(r), Read<DocumentId>(r)));

    /// <summary>
    /// A null checksum is written as an empty array, so it reads back as an empty array rather than
    /// null.
    /// </summary>
    public static readonly IUnsafeMarshaller<DalDocument> Document = new Marshaller<DalDocument>(
      (w, v) => { Write(w, v.Url); Write(w, v.ChecksumAlgorithmId); WriteArray(w, v.Checksum ?? Array.Empty<byte>()); },
      r => new DalDocument(Read<StringId>(r), Read<Guid>(r), ReadArray<byte>(r)));

    public static readonly IUnsafeMarshaller<MethodInstanceId[]> MethodInstanceIds =
      new Marshaller<MethodInstanceId[]>(WriteArray, ReadArray<MethodInstanceId>);

    public static readonly IUnsafeMarshaller<KeyValuePair<JetBrains.Metadata.Access.MetadataToken, MethodBodyHash>[]> MethodBodyHashes =
      new Marshaller<KeyValuePair<JetBrains.Metadata.Access.MetadataToken, MethodBodyHash>[]>(WriteArray,
        ReadArray<KeyValuePair<JetBrains.Metadata.Access.MetadataToken, MethodBodyHash>>);

    private static void Write<T>(UnsafeWriter writer, T value) where T : unmanaged
    {
      // Reinterprets the single value as a span of Unsafe.SizeOf<T> bytes; for example, the int 5
      // emits the four bytes 05 00 00 00 on a little-endian machine.
      foreach (var b in MemoryMarshal.AsBytes(new ReadOnlySpan<T>(in value)))
        writer.Write(b);
    }

    private static T Read<T>(UnsafeReader reader) where T : unmanaged
    {
      // Reads exactly as many bytes as Write emitted for the type and reinterprets them as the
      // value.
      var bytes = new byte[Unsafe.SizeOf<T>()];
      for (var i = 0; i < bytes.Length; i++)
        bytes[i] = reader.ReadByte();
      return MemoryMarshal.Read<T>(bytes);
    }

    private static void WriteArray<T>(UnsafeWriter writer, T[] values) where T : unmanaged
    {
      // The length prefix lets ReadArray size its result; an empty array writes only the length 0.
      writer.Write(values.Length);
      foreach (var value in values)
        Write(writer, value);
    }

    private static T[] ReadArray<T>(UnsafeReader reader) where T : unmanaged
    {
      // The element count comes from the prefix; for example, a prefix of 3 with 8-byte elements
      // consumes 24 more bytes.
      var values = new T[reader.ReadInt()];
      for (var i = 0; i < values.Length; i++)
        values[i] = Read<T>(reader);
      return values;
    }

    /// <summary>
    /// Adapts Write and Read to the marshaller interface for a single unmanaged value.
    /// </summary>
    private class UnmanagedMarshaller<T> : IUnsafeMarshaller<T> where T : unmanaged
    {
      public void Marshal(UnsafeWriter writer, T value) => Write(writer, value);
      public T Unmarshal(UnsafeReader reader) => Read<T>(reader);
    }

    /// <summary>
    /// Wraps a write delegate and a read delegate, so each composite entity's format is defined by
    /// the lambdas above.
    /// </summary>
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
