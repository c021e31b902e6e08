/*
 * Immutable bundle of metadata bytes, a PE-header flag, and optional PDB bytes with their debug
 * format. Deconstruct lets callers unpack all five at once, as in var (metadata, hasPe, hasPdb,
 * pdb, type) = holder.
 */
using Microsoft.CodeAnalysis.Emit;

namespace Debugger.Common.MetadataAndPdb
{
  public struct MetadataAndPdbHolderHolder
  {
    public byte[] Metadata { get; }
    public bool HasPeHeader { get; }
    public bool HasPdb { get; }
    public byte[]? Pdb { get; }
    public DebugInformationFormat PdbType { get; }

    public MetadataAndPdbHolderHolder(byte[] metadata, bool hasPeHeader, bool hasPdb, byte[] pdb,
      DebugInformationFormat pdbType)
    {
      Metadata = metadata;
      HasPeHeader = hasPeHeader;
      HasPdb = hasPdb;
      Pdb = pdb;
      PdbType = pdbType;
    }

    public void Deconstruct(out byte[] metadata, out bool hasPeHeader, out bool hasPdb, out byte[]? pdb, out DebugInformationFormat pdbType)
    {
      metadata = Metadata;
      hasPeHeader = HasPeHeader;
      hasPdb = HasPdb;
      pdb = Pdb;
      pdbType = PdbType;
    }
  }
}
