/*
 * Selects the event source a collector controller uses: ETW or EventPipe.
 */
namespace DPA.Core.DataCollector
{
    public enum CollectorControllerMode
    {
        ETW,
        EventPipe,
    }
}
