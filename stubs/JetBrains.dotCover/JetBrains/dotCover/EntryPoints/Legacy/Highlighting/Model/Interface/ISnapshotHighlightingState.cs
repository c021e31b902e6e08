// Stands in for the coverage engine's highlighting switch of a snapshot.
using JetBrains.DataFlow;

namespace JetBrains.dotCover.EntryPoints.Legacy.Highlighting.Model.Interface;

public interface ISnapshotHighlightingState
{
  IProperty<bool> HighlightingEnabled { get; }
}
