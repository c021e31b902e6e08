using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;

namespace DPA.Core.DataCollector.Dal
{
    /// <summary>
    /// The header of an event in the processes stream: its type byte. The event's payload follows it.
    /// </summary>
    public readonly record struct ProcessEvent(ProcessEventType Type)
    {
        public static ProcessEvent Read(StreamChunkedRingBufferSection section) => new((ProcessEventType)section.ReadByte());
    }
}
