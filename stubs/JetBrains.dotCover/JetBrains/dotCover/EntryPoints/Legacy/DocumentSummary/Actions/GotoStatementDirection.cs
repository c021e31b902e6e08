// Stands in for the coverage engine's directions of going to an uncovered statement.

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentSummary.Actions;

public enum GotoStatementDirection
{
  GotoNext,
  GotoPrevious
}
