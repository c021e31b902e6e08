using System.Runtime.InteropServices;

namespace JetBrains.Timeline.EventLog.Converter.Events.ManifestBased
{
  /// <summary>
  /// The header before every event in a converted stream: when (in ticks of the session's timer),
  /// on which thread, and which event of the stream's provider follows.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct SystemData
  {
    public ulong Tick;
    public uint ThreadId;
    public byte EventId;
  }
}
