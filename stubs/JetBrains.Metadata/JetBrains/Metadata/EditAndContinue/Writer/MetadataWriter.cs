// Stand-in for the host metadata reader's metadata writer: writes the metadata block the access reads.
using System.IO;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Utils.PE;

namespace JetBrains.Metadata.EditAndContinue.Writer
{
  public static class MetadataWriter
  {
    public static unsafe void WriteMetadata(MetadataHeader header, IMetadataAccess access, BinaryWriter writer)
    {
      var reader = access.Reader;
#if NETFRAMEWORK
      writer.Write(new System.ReadOnlySpan<byte>(reader.MetadataPointer, reader.MetadataLength).ToArray());
#else
      writer.Write(new System.ReadOnlySpan<byte>(reader.MetadataPointer, reader.MetadataLength));
#endif
    }
  }
}
