using JetBrains.Metadata.Reader.API;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.JetMetadataLite
{
  /// <summary>
  /// Wraps the host metadata reader's entities into the metadata-lite views; a null entity gives null.
  /// Members are seen through the type that owns them, whose generic arguments replace the type parameters.
  /// </summary>
  public static class JetMetadataToLite
  {
    public static IMetadataTypeLite ToLite(this IMetadataType type) => type == null ? null : new JetMetadataTypeLite(type);

    public static IMetadataMethodLite ToLite(this IMetadataMethod method, IMetadataType ownerType) =>
      method == null ? null : new JetMetadataMethodLite(method, ownerType as IMetadataClassType ?? method.DeclaringType.ToClassType() as IMetadataClassType);

    public static IMetadataFieldLite ToLite(this IMetadataField field, IMetadataType ownerType) =>
      field == null ? null : new JetMetadataFieldLite(field, ownerType as IMetadataClassType);

    public static IMetadataPropertyLite ToLite(this IMetadataProperty property, IMetadataType ownerType) =>
      property == null ? null : new JetMetadataPropertyLite(property, ownerType as IMetadataClassType);

    public static IMetadataAssemblyLite ToLite(this IMetadataAssembly assembly) => assembly == null ? null : new JetMetadataAssemblyLite(assembly);

    public static IMetadataCustomAttributeLite ToLite(this IMetadataCustomAttribute attribute) => attribute == null ? null : new JetMetadataCustomAttributeLite(attribute);

    public static IMetadataAttributeValueLite ToLite(this MetadataAttributeValue value) => value == null ? null : new JetMetadataAttributeValueLite(value);
  }
}
