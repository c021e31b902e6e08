// Stands in for the timeline framework's event value: the number an event carries (a sampled value or an issue id).
namespace JetBrains.Common.Timeline.Framework.Interface.EventJournal
{
  public readonly struct EventValue
  {
    public readonly double Value;

    private EventValue(double value)
    {
      Value = value;
    }

    public static EventValue From(double value) => new EventValue(value);
    public static EventValue From(long value) => new EventValue(value);
    public static EventValue From(int value) => new EventValue(value);
  }
}
