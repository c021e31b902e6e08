/*
 * Wraps a long as a document identifier in an eight-byte explicit-layout struct, with value
 * equality, -1 as the Empty sentinel, and a nested marshaller that writes and reads the bare long
 * through UnsafeWriter and UnsafeReader.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Util.PersistentMap;

namespace DPA.Core.Model.Id
{
  // Id is highly used as they are members of each intnerl issue and reflect on memory
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct DocumentId : IId, IEquatable<DocumentId>
  {
    /// <summary>
    /// A default(DocumentId) holds 0, not -1, so it is a valid id and IsEmpty is false for it.
    /// </summary>
    public static readonly DocumentId Empty = new DocumentId(-1);

    [FieldOffset(0)]
    private readonly long myValue;

    public const int Size = sizeof(long);

    public DocumentId(long value)
    {
      myValue = value;
    }

    public bool Equals(DocumentId other)
    {
      return myValue == other.myValue;
    }

    public override bool Equals(object obj)
    {
      // A boxed id of another struct type with the same number compares unequal, because the type
      // test fails first.
      return obj is not null && obj is DocumentId other && Equals(other);
    }

    public override int GetHashCode()
    {
      return myValue.GetHashCode();
    }

    public static bool operator ==(DocumentId left, DocumentId right)
    {
      return left.Equals(right);
    }

    public static bool operator !=(DocumentId left, DocumentId right)
    {
      return !left.Equals(right);
    }

    public override string ToString()
    {
      return myValue.ToString();
    }

    public bool IsEmpty => myValue == Empty.myValue;

    /// <summary>
    /// Shared instance; Marshal followed by Unmarshal gives back the same value, since the
    /// serialized form is exactly the long handled by LongMarshaller.
    /// </summary>
    public static IUnsafeMarshaller<DocumentId> UnsafeMarshaller = new DocumentIdUnsafeMarshaller();

    private class DocumentIdUnsafeMarshaller : IUnsafeMarshaller<DocumentId>
    {
      public void Marshal(JetBrains.Serialization.UnsafeWriter writer, DocumentId value)
      {
        UnsafeMarshallers.LongMarshaller.Marshal(writer, value.myValue);
      }

      public DocumentId Unmarshal(JetBrains.Serialization.UnsafeReader reader)
      {
        return new DocumentId(UnsafeMarshallers.LongMarshaller.Unmarshal(reader));
      }
    }
  }
}
