// Stands in for the profiler libraries' attribute that marks a component of an opened snapshot's container.
using System;
using JetBrains.Application.Parts;

namespace JetBrains.DotTrace.DataStructures.Snapshot;

[AttributeUsage(AttributeTargets.Class)]
public sealed class SnapshotComponentAttribute : Attribute
{
  public SnapshotComponentAttribute(Instantiation instantiation = Instantiation.LegacyDefault) => Instantiation = instantiation;

  public Instantiation Instantiation { get; }
}
