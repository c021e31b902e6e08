// Stand-in for the host metadata reader's access to one metadata block.
using System.Reflection.Metadata;

namespace JetBrains.Metadata.Access
{
  public interface IMetadataAccess
  {
    MetadataReader Reader { get; }
  }
}
