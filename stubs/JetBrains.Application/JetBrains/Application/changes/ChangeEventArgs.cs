// Stands in for the host platform's notice of a change, with the changes by model.
namespace JetBrains.Application.changes;

public sealed class ChangeEventArgs
{
  public ChangeEventArgs(ChangeMap changeMap) => ChangeMap = changeMap;

  public ChangeMap ChangeMap { get; }
}
