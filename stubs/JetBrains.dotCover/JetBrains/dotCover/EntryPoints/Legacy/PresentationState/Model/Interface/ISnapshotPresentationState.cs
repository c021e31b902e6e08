// Stands in for the coverage engine's presentation options of a snapshot's tree.
using JetBrains.DataFlow;

namespace JetBrains.dotCover.EntryPoints.Legacy.PresentationState.Model.Interface;

public interface ISnapshotPresentationState
{
  IProperty<bool> FlattenNamespaces { get; }
}
