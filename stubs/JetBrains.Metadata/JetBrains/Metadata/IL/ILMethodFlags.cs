// Stand-in for the host metadata reader's IL method header flags (ECMA-335 II.25.4).
namespace JetBrains.Metadata.IL
{
  [System.Flags]
  public enum ILMethodFlags : ushort
  {
    TinyFormat = 0x2,
    FatFormat = 0x3,
    MoreSects = 0x8,
    InitLocals = 0x10
  }
}
