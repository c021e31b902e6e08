// Stand-in for the host metadata reader's access to one metadata block.
using System.Reflection.Metadata;

namespace JetBrains.Metadata.Access
{
  public interface IMetadataAccess
#if NETCOREAPP
    : System.IDisposable
#endif
  {
    MetadataReader Reader { get; }

#if NETCOREAPP
    // Releases the file or memory the metadata is read from; a block in memory holds none.
    void System.IDisposable.Dispose() { }
#endif
  }
}
