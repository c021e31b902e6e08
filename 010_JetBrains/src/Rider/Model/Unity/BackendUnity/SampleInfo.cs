using System;
using JetBrains.Rd;
using JetBrains.Rd.Util;

namespace JetBrains.Rider.Model.Unity.BackendUnity
{
  /// <summary>
  /// One profiler sample of a frame: its marker, its duration, and how many samples below it are
  /// its children, so the flat list keeps the call tree.
  /// </summary>
  public sealed class SampleInfo : IPrintable, IEquatable<SampleInfo>
  {
    public int MarkerId { get; private set; }

    public double DurationMs { get; private set; }

    public int ChildrenCount { get; private set; }

    public SampleInfo(int markerId, double durationMs, int childrenCount)
    {
      MarkerId = markerId;
      DurationMs = durationMs;
      ChildrenCount = childrenCount;
    }

    public static CtxReadDelegate<SampleInfo> Read = (ctx, reader) => new SampleInfo(reader.ReadInt(), reader.ReadDouble(), reader.ReadInt());

    public static CtxWriteDelegate<SampleInfo> Write = (ctx, writer, value) =>
    {
      writer.Write(value.MarkerId);
      writer.Write(value.DurationMs);
      writer.Write(value.ChildrenCount);
    };

    public override bool Equals(object obj) => Equals(obj as SampleInfo);

    public bool Equals(SampleInfo other) => other != null && MarkerId == other.MarkerId && DurationMs == other.DurationMs && ChildrenCount == other.ChildrenCount;

    public override int GetHashCode() => unchecked((MarkerId * 31 + DurationMs.GetHashCode()) * 31 + ChildrenCount);

    public void Print(PrettyPrinter printer) => printer.Print($"SampleInfo (markerId = {MarkerId}, durationMs = {DurationMs}, childrenCount = {ChildrenCount})");
  }
}
