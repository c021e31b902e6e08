namespace JetBrains.Rider.Model
{
  /// <summary>
  /// The tabs of the frontend's issues tool window: memory allocations, database (SQL), ASP.NET, and the thresholds.
  /// </summary>
  public enum ToolWindowTab
  {
    Baseline,
    Database,
    Asp,
    Thresholds
  }
}
