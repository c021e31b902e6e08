namespace JetBrains.Rider.Model
{
  /// <summary>
  /// A DPA run the frontend cancelled, reported to the usage statistics.
  /// </summary>
  public sealed class DpaCancelledArgs
  {
    public DpaCancelledArgs(RunType runType, DpaCancelReason reason)
    {
      RunType = runType;
      Reason = reason;
    }

    public RunType RunType { get; }
    public DpaCancelReason Reason { get; }
  }
}
