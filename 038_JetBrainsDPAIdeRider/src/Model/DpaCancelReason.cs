namespace JetBrains.Rider.Model
{
  /// <summary>
  /// Why the frontend cancelled a DPA run: the user stopped it, or it broke.
  /// </summary>
  public enum DpaCancelReason
  {
    UserHasCancelled,
    Broken
  }
}
