// Stands in for the timeline framework's event kind: which series of the timeline an event belongs to, a sampled value or an interval.
namespace JetBrains.Common.Timeline.Framework.Interface.EventJournal
{
  public readonly struct EventKind
  {
    public readonly int Id;
    public readonly bool IsValue;

    private EventKind(int id, bool isValue)
    {
      Id = id;
      IsValue = isValue;
    }

    public static EventKind Create(int id, bool isValue) => new EventKind(id, isValue);
  }
}
