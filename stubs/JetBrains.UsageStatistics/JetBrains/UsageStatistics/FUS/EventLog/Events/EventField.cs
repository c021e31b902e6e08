// Stands in for the IDE's typed field of a usage statistics event.

namespace JetBrains.UsageStatistics.FUS.EventLog.Events;

public class EventField<T> : IEventField
{
  public EventField(string name, string description)
  {
    Name = name;
    Description = description;
  }

  public string Name { get; }

  public string Description { get; }

  /// <summary>The field with its value, as a vararg event is logged.</summary>
  public virtual EventPair With(T value) => new(Name, value);
}
