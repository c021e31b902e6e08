// Stands in for the profiler libraries' attribute that marks a component of a snapshot's container while the snapshot is converted.
using System;
using JetBrains.Application.Parts;

namespace JetBrains.DotTrace.DataStructures.Snapshot;

[AttributeUsage(AttributeTargets.Class)]
public sealed class SnapshotConvertorComponentAttribute : Attribute
{
  public SnapshotConvertorComponentAttribute(Instantiation instantiation = Instantiation.LegacyDefault) => Instantiation = instantiation;

  public Instantiation Instantiation { get; }
}
