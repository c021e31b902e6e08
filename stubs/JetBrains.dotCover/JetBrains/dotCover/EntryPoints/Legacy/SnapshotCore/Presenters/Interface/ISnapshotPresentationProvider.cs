// Stands in for the coverage engine's container of the current snapshot's presentation components.
using JetBrains.DataFlow;
using JetBrains.dotCover.Core.ComponentContainers;

namespace JetBrains.dotCover.EntryPoints.Legacy.SnapshotCore.Presenters.Interface;

public interface ISnapshotPresentationProvider
{
  IProperty<IReadOnlySimpleContainer> SnapshotPresentationContainer { get; }
}
