namespace DPA.Core.DataCollector.Dal.Win32k;

/// <summary>
/// The window manager's report that a thread was slow to take input off its queue.
/// </summary>
public readonly record struct InputProcessDelay(
  uint ThreadId, uint Flags, uint TimeSinceInputRemoveMs, uint TimeSinceOldestInputMs);
