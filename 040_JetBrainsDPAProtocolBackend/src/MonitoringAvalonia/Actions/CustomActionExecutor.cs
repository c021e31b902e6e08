using JetBrains.AvaloniaExternal.Host.Actions;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Monitoring.Avalonia.Actions
{
  /// <summary>
  /// Runs the custom actions the monitoring window asks for by name; the backend knows none, so each is logged.
  /// </summary>
  public class CustomActionExecutor : ICustomActionExecutor
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<CustomActionExecutor>();

    public void Execute(string name) => ourLogger.Warn($"Unknown custom action {name}");
  }
}
