/*
 * Declares two input-delay events whose payloads are all uint fields. MessageCheckDelayId2 inserts
 * DelayTimeMs after Flags, so its two TimeSince fields sit at offsets 8 and 12 instead of 4 and 8.
 */
namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.Microsoft_Windows_Win32k.V16
{
  using System.Runtime.InteropServices;

  public enum EventId : byte
  {
    StackWalk = 0,
    InputProcessDelayId1 = 1,
    MessageCheckDelayId2 = 2
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct InputProcessDelayId1
  {
    public uint Flags;
    public uint TimeSinceInputRemoveMs;
    public uint TimeSinceOldestInputMs;
  }

  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct MessageCheckDelayId2
  {
    public uint Flags;
    public uint DelayTimeMs;
    public uint TimeSinceInputRemoveMs;
    public uint TimeSinceOldestInputMs;
  }
}
