namespace DPA.Core.DataCollector.Dal;

/// <summary>
/// The start of a session's event stream: the process, whether its events come in order, and the
/// timer the timestamps count in (ticks per second, and one tick paired with its wall-clock time).
/// </summary>
public record SessionStarted(
  int ProcessId, bool IsEventsOrdered, ulong TimerResolution, System.DateTime SyncTime, ulong SyncTick);
