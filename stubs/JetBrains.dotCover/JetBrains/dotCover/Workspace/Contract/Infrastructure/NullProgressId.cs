// Stands in for the coverage engine's id of work that reports no progress.
namespace JetBrains.dotCover.Workspace.Contract.Infrastructure;

public sealed class NullProgressId : IProgressId
{
  public static readonly NullProgressId Instance = new();
}
