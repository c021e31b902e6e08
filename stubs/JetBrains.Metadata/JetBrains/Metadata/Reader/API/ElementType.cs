// Stand-in for the host metadata reader's element type: the ECMA-335 element type codes the code names.
namespace JetBrains.Metadata.Reader.API
{
  public enum ElementType : byte
  {
    I4 = 0x08,
    I = 0x18,
    U = 0x19,
  }
}
