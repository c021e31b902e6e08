// Stands in for the host platform's manager of change notifications between models: it hands each change on to its listeners.
namespace JetBrains.Application.changes;

[ShellComponent]
public class ChangeManager
{
  public JetBrains.Collections.Viewable.Signal<ChangeEventArgs> Changed { get; } = new();

  /// <summary>Tells the listeners that the source (a model) changed so.</summary>
  public void OnProviderChanged(object source, object change) => Changed.Fire(new ChangeEventArgs(new ChangeMap(source, change)));
}
