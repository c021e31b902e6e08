/*
 * Describes a field by its type, static and literal flags and metadata token; GetLiteralValue is
 * allowed to return null.
 */
using JetBrains.Annotations;
using JetBrains.Metadata.Access;

namespace Mono.Debugging.MetadataLite.API
{
  public interface IMetadataFieldLite : IMetadataTypeMemberLite, IMetadataEntityLite, IMetadataVisibilityFlagsOwner
  {
    IMetadataTypeLite Type { get; }

    bool IsStatic { get; }

    bool IsLiteral { get; }

    [CanBeNull]
    object GetLiteralValue();

    MetadataToken MetadataToken { get; }
  }
}
