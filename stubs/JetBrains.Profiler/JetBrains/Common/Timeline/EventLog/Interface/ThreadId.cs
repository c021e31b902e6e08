// Stands in for the timeline event log's thread id: an OS thread id as its own type.
namespace JetBrains.Common.Timeline.EventLog.Interface
{
  public readonly record struct ThreadId(uint Value)
  {
    public static readonly ThreadId Zero = new ThreadId(0);

    public static implicit operator ThreadId(uint value) => new ThreadId(value);
    public static explicit operator uint(ThreadId id) => id.Value;
    public override string ToString() => Value.ToString();
  }
}
