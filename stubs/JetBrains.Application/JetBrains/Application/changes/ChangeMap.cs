// Stands in for the host platform's changes of one notice, by the model that changed.
namespace JetBrains.Application.changes;

public sealed class ChangeMap
{
  private readonly object mySource;
  private readonly object myChange;

  public ChangeMap(object source, object change)
  {
    mySource = source;
    myChange = change;
  }

  /// <summary>The change of the source, null when it did not change or changed otherwise.</summary>
  public T? GetChange<T>(object source) where T : class => ReferenceEquals(source, mySource) ? myChange as T : null;
}
