// Stand-in for the host metadata reader's element type: the ECMA-335 element type codes the code names.
namespace JetBrains.Metadata.Reader.API
{
  public enum ElementType : byte
  {
    Void = 0x01,
    Boolean = 0x02,
    Char = 0x03,
    I1 = 0x04,
    U1 = 0x05,
    I2 = 0x06,
    U2 = 0x07,
    I4 = 0x08,
    U4 = 0x09,
    I8 = 0x0A,
    U8 = 0x0B,
    R4 = 0x0C,
    R8 = 0x0D,
    String = 0x0E,
    Ptr = 0x0F,
    ByRef = 0x10,
    ValueType = 0x11,
    Class = 0x12,
    Array = 0x14,
    I = 0x18,
    U = 0x19,
    Object = 0x1C,
    SzArray = 0x1D,
  }
}
