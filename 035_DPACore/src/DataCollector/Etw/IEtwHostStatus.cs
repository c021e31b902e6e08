/*
 * Reports whether the ETW host is running, as a plain boolean.
 */
namespace DPA.Core.DataCollector.Etw
{
    public interface IEtwHostStatus
    {
        bool EtwHostIsRunning { get; }

    }
}
