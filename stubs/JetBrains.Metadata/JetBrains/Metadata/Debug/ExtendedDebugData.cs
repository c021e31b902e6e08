// Stand-in for the host's debug data of a module (read from its symbols or made by decompiling it) with where it came from.
using System.Collections.Generic;
using JetBrains.Util;

namespace JetBrains.Metadata.Debug
{
  public class ExtendedDebugData
  {
    public ExtendedDebugData(DebugData debugData, DebugDataOrigin origin)
    {
      DebugData = debugData;
      Origin = origin;
    }

    public ExtendedDebugData(DebugData debugData, DebugDataOrigin origin, AssemblyId assemblyId, FileSystemPath assemblyPath)
      : this(debugData, origin)
    {
      AssemblyId = assemblyId;
      AssemblyPath = assemblyPath;
    }

    public DebugData DebugData { get; }
    public DebugDataOrigin Origin { get; }
    public AssemblyId AssemblyId { get; }
    public FileSystemPath AssemblyPath { get; }

    /// <summary>The same data of the same assembly from the same origin.</summary>
    public static IEqualityComparer<ExtendedDebugData> EqualityComparer { get; } = new Comparer();

    private sealed class Comparer : IEqualityComparer<ExtendedDebugData>
    {
      public bool Equals(ExtendedDebugData x, ExtendedDebugData y) =>
        ReferenceEquals(x, y) || x != null && y != null && Equals(x.AssemblyId, y.AssemblyId) && x.Origin == y.Origin && ReferenceEquals(x.DebugData, y.DebugData);

      public int GetHashCode(ExtendedDebugData obj) => (obj.AssemblyId?.GetHashCode() ?? 0) ^ (int) obj.Origin;
    }
  }
}
