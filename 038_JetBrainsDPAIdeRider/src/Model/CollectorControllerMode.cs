namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The collector the frontend chose for the analysis: auto (the runtime's event pipe) or local (the machine's ETW
  /// collector host).
  /// </summary>
  public enum CollectorControllerMode
  {
    auto,
    local
  }
}
