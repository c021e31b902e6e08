namespace DPA.Core.DataCollector.Dal.Win32k;

/// <summary>
/// The window manager's report that a thread didn't check its message queue for DelayTimeMs.
/// </summary>
public readonly record struct MessageCheckDelay(
  uint ThreadId, uint Flags, uint DelayTimeMs, uint TimeSinceInputRemoveMs, uint TimeSinceOldestInputMs);
