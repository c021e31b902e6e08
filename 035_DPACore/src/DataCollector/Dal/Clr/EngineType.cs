/*
 * Runtime engine kind stored as a 16-bit value: Clr is zero, and Java has all bits set.
 */
namespace DPA.Core.DataCollector.Dal.Clr
{
    public enum EngineType : ushort
    {
        Clr = 0x0000,
        Java = 0xFFFF
    }
}
