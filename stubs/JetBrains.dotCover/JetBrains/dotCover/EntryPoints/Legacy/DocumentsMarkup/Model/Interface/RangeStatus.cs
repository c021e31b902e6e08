// Stands in for the coverage engine's state of a statement's range against the current text.

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;

public enum RangeStatus
{
  Normal,
  Modified
}
