/*
 * Pairs a profiler marker id with its name and carries the pair across the protocol as an int
 * followed by a string. Read and Write keep that order, and equality and hashing use both fields.
 */
using System;
using JetBrains.Rd;
using JetBrains.Rd.Util;

namespace JetBrains.Rider.Model.Unity.BackendUnity
{
  /// <summary>
  /// Name of one profiler marker id; samples name their marker by this id only.
  /// </summary>
  public sealed class MarkerToNamePair : IPrintable, IEquatable<MarkerToNamePair>
  {
    public int MarkerId { get; private set; }

    public string Name { get; private set; }

    public MarkerToNamePair(int markerId, string name)
    {
      // Name is required. Rejecting null here also keeps GetHashCode from failing on it.
      if (name == null) throw new ArgumentNullException("name");
      MarkerId = markerId;
      Name = name;
    }

    public static CtxReadDelegate<MarkerToNamePair> Read = (ctx, reader) => new MarkerToNamePair(reader.ReadInt(), reader.ReadString());

    public static CtxWriteDelegate<MarkerToNamePair> Write = (ctx, writer, value) =>
    {
      writer.Write(value.MarkerId);
      writer.Write(value.Name);
    };

    public override bool Equals(object obj) => Equals(obj as MarkerToNamePair);

    public bool Equals(MarkerToNamePair other) => other != null && MarkerId == other.MarkerId && Name == other.Name;

    /// <summary>
    /// unchecked lets MarkerId * 31 wrap on overflow instead of throwing; for example, id 2 and a
    /// name hashing to 5 give 67.
    /// </summary>
    public override int GetHashCode() => unchecked(MarkerId * 31 + Name.GetHashCode());

    public void Print(PrettyPrinter printer) => printer.Print($"MarkerToNamePair (markerId = {MarkerId}, name = \"{Name}\")");
  }
}
