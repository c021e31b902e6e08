/*
 * Common shape of type members: a name, two special-name flags and a declaring type marked never
 * null.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.MetadataLite.API
{
  public interface IMetadataTypeMemberLite : IMetadataEntityLite
  {
    string Name { get; }

    bool IsSpecialName { get; }

    bool IsRTSpecialName { get; }

    [NotNull]
    IMetadataTypeLite DeclaringType { get; }
  }
}
