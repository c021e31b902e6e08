// Stands in for the coverage engine's statement in a document: its id, range state and nesting depth.
using JetBrains.dotCover.Workspace.Contract.DocumentsMarkup;

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface;

public interface IStatementInfo
{
  StatementId StatementId { get; }

  RangeStatus RangeStatus { get; }

  int ZIndex { get; }
}
