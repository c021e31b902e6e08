// Stands in for the coverage engine's id of a workspace.

namespace JetBrains.dotCover.Workspace;

public sealed record WorkspaceId(string Value)
{
  public override string ToString() => Value;
}
