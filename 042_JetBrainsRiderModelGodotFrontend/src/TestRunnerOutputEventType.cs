namespace JetBrains.Rider.Model.Godot.FrontendBackend
{
  /// <summary>
  /// Kind of a test runner output line.
  /// </summary>
  public enum TestRunnerOutputEventType
  {
    Message,
    Error
  }
}
