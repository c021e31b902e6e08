using System.Runtime.InteropServices;

namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased
{
  /// <summary>
  /// The stack of an earlier event: the timestamp of the event it belongs to and its node in the
  /// call tree (uint.MaxValue when there is none).
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct StackWalk
  {
    public ulong TargetTimeStamp;
    public uint CallTreePtr;
  }
}
