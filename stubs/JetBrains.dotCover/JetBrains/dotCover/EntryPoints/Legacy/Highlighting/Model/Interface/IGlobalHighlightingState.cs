// Stands in for the coverage engine's switch of coverage highlighting in all documents.
using JetBrains.DataFlow;

namespace JetBrains.dotCover.EntryPoints.Legacy.Highlighting.Model.Interface;

public interface IGlobalHighlightingState
{
  IProperty<bool> HighlightingEnabled { get; }
}
