// Stands in for the coverage engine's attribute of a component created with each snapshot's presentation.
using System;
using JetBrains.Application.Parts;

namespace JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.WorkspacePresentation;

[AttributeUsage(AttributeTargets.Class)]
public sealed class SnapshotPresentationComponentAttribute : Attribute
{
  public SnapshotPresentationComponentAttribute(Instantiation instantiation = Instantiation.LegacyDefault) => Instantiation = instantiation;

  public Instantiation Instantiation { get; }
}
