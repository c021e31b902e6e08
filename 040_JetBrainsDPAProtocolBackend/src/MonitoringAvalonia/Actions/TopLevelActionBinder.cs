using JetBrains.UI.Avalonia.Actions;

namespace JetBrains.DPA.Monitoring.Avalonia.Actions
{
  /// <summary>
  /// Binds the monitoring window's top-level actions to the action runner of the UI process.
  /// </summary>
  public class TopLevelActionBinder
  {
    public TopLevelActionBinder(IAvaloniaActionRunner actionRunner) => ActionRunner = actionRunner;

    public IAvaloniaActionRunner ActionRunner { get; }
  }
}
