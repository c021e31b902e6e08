/*
 * One-byte tags for the process start, process stop and finished events.
 */
namespace DPA.Core.DataCollector.Dal
{
    public enum ProcessEventType : byte
    {
        Finished = 0xEF,
        ProcessStart = 0x22,
        ProcessStop = 0x23,
    }
}
