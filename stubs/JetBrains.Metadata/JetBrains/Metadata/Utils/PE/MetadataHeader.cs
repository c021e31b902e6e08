// Stand-in for the host metadata reader's metadata root header of an assembly image; System.Reflection.Metadata reads it.
using System.IO;
using System.Reflection.PortableExecutable;
using System.Reflection.Metadata;

namespace JetBrains.Metadata.Utils.PE
{
  public class MetadataHeader
  {
    public MetadataHeader(string version)
    {
      Version = version;
    }

    public string Version { get; }

    public static MetadataHeader Read(Stream stream)
    {
      using (var peReader = new PEReader(stream, PEStreamOptions.LeaveOpen))
        return new MetadataHeader(peReader.GetMetadataReader().MetadataVersion);
    }
  }
}
