namespace JetBrains.Rider.Model
{
  /// <summary>
  /// How the IDE frontend colours the DPA status bar indicator.
  /// </summary>
  public enum StatusBarState
  {
    Default,
    Running,
    Success,
    Warn,
    Error
  }
}
