/*
 * Round-trips System.Drawing values through the DataPipe reader and writer extension methods,
 * using an in-memory pipe instead of a real one. MemoryPipe records each write as a (name, value)
 * entry in order, and a bare property name is stored with the Nested marker to open nested data.
 * MemoryReader finds properties by searching forward from a start index, and a nested reader
 * starts just after its header. Members the extensions are not expected to call throw
 * NotSupportedException, so any other use fails the test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.DotNet.DesignTools.Protocol.DataPipe;
using Microsoft.DotNet.DesignTools.Protocol.Values;

namespace Microsoft.DotNet.DesignTools.Protocol.Tests;

/// <summary>Values cross the designer's pipe through the reader and writer extensions, over a pipe kept in memory.</summary>
public class DataPipeExtensionsTests
{
  /// <summary>
  /// A marker compared by reference: an entry holding it is a nested-data header and not a value.
  /// </summary>
  private static readonly object Nested = new();

  /// <summary>The pipe's entries in order: a value under its property name, or a property name that nested data follows.</summary>
  private sealed class MemoryPipe : IDataPipeWriter
  {
    /// <summary>
    /// Kept in write order, because readers search this list by index.
    /// </summary>
    public readonly List<(string Name, object Value)> Entries = new();

    /// <summary>
    /// No session is needed, since none of the supported writes uses one.
    /// </summary>
    public IDataPipeSession Session => null!;
    /// <summary>
    /// A bare property name opens nested data, and the entries written after it are its members.
    /// </summary>
    public void WriteProperty(string propertyName) => Entries.Add((propertyName, Nested));
    public void WriteProperty(string propertyName, int value) => Entries.Add((propertyName, value));
    public void WriteProperty(string propertyName, float value) => Entries.Add((propertyName, value));
    public void Write(string propertyName, int value) => Entries.Add((propertyName, value));
    public void Write(string propertyName, bool value) => Entries.Add((propertyName, value));
    public void Write(string propertyName, int? value) => throw new NotSupportedException();
    public void Write(string propertyName, uint value) => throw new NotSupportedException();
    public void Write(string propertyName, long value) => throw new NotSupportedException();
    public void Write(string propertyName, long? value) => throw new NotSupportedException();
    public void Write(string propertyName, ulong value) => throw new NotSupportedException();
    public void Write(string propertyName, ulong? value) => throw new NotSupportedException();
    public void Write(string propertyName, string value) => throw new NotSupportedException();
    public void Write(int value) => throw new NotSupportedException();
    public void Write(int? value) => throw new NotSupportedException();
    public void Write(uint value) => throw new NotSupportedException();
    public void Write(long value) => throw new NotSupportedException();
    public void Write(long? value) => throw new NotSupportedException();
    public void Write(ulong value) => throw new NotSupportedException();
    public void Write(ulong? value) => throw new NotSupportedException();
    public void Write(string value) => throw new NotSupportedException();
    public void WriteNull(bool isNull = true) => throw new NotSupportedException();
    public void WriteProperties(IDataPipeObject dataPipeObject) => throw new NotSupportedException();
    public void Reset() => throw new NotSupportedException();
    public void WriteStringArray(string[] values) => throw new NotSupportedException();
    public void WriteObjectArray<T>(T[] values) => throw new NotSupportedException();
  }

  /// <summary>Reads a property by searching forward from where it stands; nested data starts after its property name.</summary>
  private sealed class MemoryReader(List<(string Name, object Value)> entries, int start) : IDataPipeReader
  {
    /// <summary>
    /// Finds the first entry at or after start with the name that is a header or a value as asked.
    /// The search runs to the end of the list, so a nested reader can also see entries written
    /// after its own members.
    /// </summary>
    private int Find(string name, bool nested) => entries.FindIndex(start, e => e.Name == name && ReferenceEquals(e.Value, Nested) == nested);

    /// <summary>
    /// Gives the fallback when the name is not found, and unboxes the stored object as int when it
    /// is.
    /// </summary>
    public int? ReadInt32OrDefault(string propertyName, int? defaultValue = null) => Find(propertyName, false) is var i and >= 0 ? (int)entries[i].Value : defaultValue;
    /// <summary>
    /// Without a default, a missing property throws KeyNotFoundException with its name.
    /// </summary>
    public int ReadInt32(string propertyName = null) => ReadInt32OrDefault(propertyName) ?? throw new KeyNotFoundException(propertyName);
    public bool ReadBooleanOrDefault(string propertyName, bool defaultValue) => Find(propertyName, false) is var i and >= 0 ? (bool)entries[i].Value : defaultValue;
    /// <summary>
    /// A nested reader starts one entry past its header, so "X" written after "Location" is found
    /// as Location's member.
    /// </summary>
    public IDataPipeReader ReadNestedDataOrNull(string typeName, string propertyName) => Find(propertyName, true) is var i and >= 0 ? new MemoryReader(entries, i + 1) : null;
    /// <summary>
    /// Fails with KeyNotFoundException when the header is missing.
    /// </summary>
    public IDataPipeReader ReadNestedData(string typeName, string propertyName = null) => ReadNestedDataOrNull(typeName, propertyName) ?? throw new KeyNotFoundException(propertyName);
    public ulong ReadUInt64(string propertyName = null) => throw new NotSupportedException();
    public ulong? ReadUInt64OrDefault(string propertyName, ulong? defaultValue = null) => throw new NotSupportedException();
    public float? ReadSingleOrDefault(string propertyName, float? defaultValue = null) => throw new NotSupportedException();
    public string ReadString(string propertyName = null) => throw new NotSupportedException();
    public IDataPipeReader[] ReadNestedDataArray(string typeName, string propertyName = null) => throw new NotSupportedException();
    public IDataPipeReader[] ReadNestedDataArrayOrNull(string typeName, string propertyName) => throw new NotSupportedException();
    public Value ReadDataPipeObject(string propertyName = null) => throw new NotSupportedException();
    public Value ReadDataPipeObjectOrNull(string propertyName) => throw new NotSupportedException();
    public T ToDataPipeObject<T>() where T : class, IDataPipeObject, new() => throw new NotSupportedException();
    public string[] ReadStringArray() => throw new NotSupportedException();
    public T[] ReadObjectArray<T>() => throw new NotSupportedException();
  }

  [Fact]
  public void ARectangleAndAColourWrittenAreReadBack()
  {
    var pipe = new MemoryPipe();
    pipe.Write("Bounds", new Rectangle(1, 2, 30, 40));
    pipe.Write("BackColor", Color.Red);
    // However WriteIfNotTrue stores a true value, ReadBooleanOrTrue must give true back.
    pipe.WriteIfNotTrue("Visible", true);
    var reader = new MemoryReader(pipe.Entries, 0);

    Assert.Equal(new Rectangle(1, 2, 30, 40), reader.ReadRectangle("Bounds"));
    // Colours are compared as ARGB values, because Color equality also compares how the colour was
    // made, so Color.Red and an equal ARGB colour read from the pipe are not equal under Equals.
    Assert.Equal(Color.Red.ToArgb(), reader.ReadColor("BackColor").ToArgb());
    Assert.True(reader.ReadBooleanOrTrue("Visible"));
  }

  [Fact]
  public void AnAbsentValueGivesTheFallbackAndAnAbsentMemberZero()
  {
    var pipe = new MemoryPipe();
    // Location gets a header and only its X member, so Y is never written.
    pipe.WriteProperty("Location");
    pipe.WriteProperty("X", 5);
    var reader = new MemoryReader(pipe.Entries, 0);

    // Bounds was never written, so the given fallback comes back unchanged.
    Assert.Equal(new Rectangle(1, 1, 10, 10), reader.ReadRectangleOrDefault("Bounds", new Rectangle(1, 1, 10, 10)));
    // Location exists, so its fallback (7, 7) is not used, and the missing Y reads as 0, which
    // gives (5, 0).
    Assert.Equal(new Point(5, 0), reader.ReadPointOrDefault("Location", new Point(7, 7)));
  }
}
