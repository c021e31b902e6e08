// Stands in for the IDE model's target framework id: the short name of a project's target framework, e.g. net8.0.
using System;
using JetBrains.Rd;

namespace JetBrains.Rider.Model
{
  public sealed class RdTargetFrameworkId : IEquatable<RdTargetFrameworkId>
  {
    public RdTargetFrameworkId(string shortName)
    {
      ShortName = shortName ?? throw new ArgumentNullException(nameof(shortName));
    }

    public string ShortName { get; }

    public static CtxReadDelegate<RdTargetFrameworkId> Read = (ctx, reader) => new RdTargetFrameworkId(reader.ReadString());

    public static CtxWriteDelegate<RdTargetFrameworkId> Write = (ctx, writer, value) => writer.Write(value.ShortName);

    public bool Equals(RdTargetFrameworkId other) => other != null && ShortName == other.ShortName;

    public override bool Equals(object obj) => Equals(obj as RdTargetFrameworkId);

    public override int GetHashCode() => ShortName.GetHashCode();

    public override string ToString() => ShortName;
  }
}
