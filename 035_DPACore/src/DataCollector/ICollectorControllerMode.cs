/*
 * Exposes only which collection mode, ETW or EventPipe, is in use.
 */
namespace DPA.Core.DataCollector
{
    public interface ICollectorControllerMode
    {
        CollectorControllerMode Mode { get; }
    }
}
