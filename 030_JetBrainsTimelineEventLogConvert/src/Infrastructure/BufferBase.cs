using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased;

namespace JetBrains.Timeline.EventLog.Converter.Events
{
  /// <summary>
  /// The last event read from a converted stream: its header, and its stack when the event is a
  /// stack walk. Each provider's buffer adds the payloads of its events.
  /// </summary>
  public class BufferBase
  {
    public SystemData SystemData;
    public StackWalk StackWalk;

    public byte EventId => SystemData.EventId;
  }
}
