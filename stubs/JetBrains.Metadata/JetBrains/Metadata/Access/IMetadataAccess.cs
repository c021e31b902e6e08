// Stand-in for the host metadata reader's access to one metadata block.
using System.Reflection.Metadata;

namespace JetBrains.Metadata.Access
{
  public interface IMetadataAccess
  {
    MetadataReader Reader { get; }

#if NETCOREAPP
    // Releases the file or memory the metadata is read from; a block in memory holds none.
    void Dispose() { }
#endif
  }
}
