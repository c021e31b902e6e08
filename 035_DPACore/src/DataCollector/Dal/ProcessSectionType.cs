/*
 * Section identifiers for global and per-process data; the trailing comments give their decimal
 * values.
 */
namespace DPA.Core.DataCollector.Dal
{
    public enum ProcessSectionType
    {
        Global = 0x5000, // 20480
        Process = 0x5004, // 20484
    }
}
