// Stand-in for the host metadata reader's portable executable image; System.Reflection.Metadata reads its headers and method bodies.
using System.IO;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;

namespace JetBrains.Metadata.Utils.PE
{
  public class PEFile
  {
    private readonly PEReader myReader;

    public PEFile(BinaryReader reader)
    {
      myReader = new PEReader(reader.BaseStream, PEStreamOptions.LeaveOpen);
    }

    /// <summary>The image's optional (NT) header: its size in memory and the like.</summary>
    public PEHeader NTHeader => myReader.PEHeaders.PEHeader;

    /// <summary>The image's COFF header: its build time stamp and the like.</summary>
    public CoffHeader COFFheader => myReader.PEHeaders.CoffHeader;

    /// <summary>The IL of the method body at the relative virtual address.</summary>
    public byte[] GetMethodBodyIL(int relativeVirtualAddress) =>
      relativeVirtualAddress == 0 ? new byte[0] : myReader.GetMethodBody(relativeVirtualAddress).GetILBytes();
  }
}
