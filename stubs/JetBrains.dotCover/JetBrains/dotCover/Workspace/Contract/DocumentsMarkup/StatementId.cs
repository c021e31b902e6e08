// Stands in for the coverage engine's id of a statement: its method's node and its place in the method.
using JetBrains.dotCover.Workspace.Contract.CoverageTree;

namespace JetBrains.dotCover.Workspace.Contract.DocumentsMarkup;

public readonly record struct StatementId(CoverageNodeId MethodNodeId, int Index);
