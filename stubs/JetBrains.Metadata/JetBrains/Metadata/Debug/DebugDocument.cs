// Stands in for the metadata reader's source document of a PDB: its index, path and checksum.
using System;

namespace JetBrains.Metadata.Debug
{
  public class DebugDocument
  {
    public DebugDocument(int index, string url, Guid checksumAlgorithmId, byte[] checksum)
    {
      Index = index;
      URL = url;
      ChecksumAlgorithmId = checksumAlgorithmId;
      Checksum = checksum;
    }

    public int Index { get; }
    public string URL { get; }
    public Guid ChecksumAlgorithmId { get; }
    public byte[] Checksum { get; }
  }
}
