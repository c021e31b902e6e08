// Stand-in for the host metadata reader's equality of type references: same shape, names and arguments.
using System.Collections.Generic;

namespace JetBrains.Metadata.Reader.API
{
  public sealed class MetadataTypeComparer : IEqualityComparer<IMetadataType>
  {
    public static MetadataTypeComparer Instance { get; } = new MetadataTypeComparer();

    public bool Equals(IMetadataType x, IMetadataType y) => x.IsEqualTo(y);

    public int GetHashCode(IMetadataType type) => type?.FullName?.GetHashCode() ?? 0;
  }
}
