/*
 * Holds one decoded debugger worker event: break and continue payloads plus inherited system data,
 * whose raw id EventId casts to the enum.
 */
using JetBrains.Timeline.EventLog.Converter.Events;
using JetBrains.Timeline.EventLog.Converter.Events.ManifestBased.JetBrains_DebuggerWorker_Events.V16;

namespace DPA.Core.DataCollector.Dal.V2.DebuggerWorkerEvents
{
  public class OneEventBuffer : BufferBase
  {
    public DebuggerBreakId1 DebuggerBreakId1;
    public DebuggerContinueId2 DebuggerContinueId2;

    public EventId EventId => (EventId) SystemData.EventId;
  }
}
