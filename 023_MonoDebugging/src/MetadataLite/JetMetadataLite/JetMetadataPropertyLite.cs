/*
 * Answers the lite property queries from the host property. The name and the flags come from it
 * directly, and the declaring type and property type come through the owner when one was given.
 * The accessors are wrapped with that same owner, so their signatures are substituted the same
 * way.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.JetMetadataLite
{
  /// <summary>
  /// Wraps a host reader's property as seen through its owner type; its accessors share that owner.
  /// </summary>
  public class JetMetadataPropertyLite : IMetadataPropertyLite
  {
    /// <summary>
    /// Null unless ToLite got a class-type owner; DeclaringType then uses the property's own
    /// declaring type.
    /// </summary>
    private readonly IMetadataClassType myOwner;

    public JetMetadataPropertyLite(IMetadataProperty property, IMetadataClassType owner)
    {
      MetadataProperty = property;
      myOwner = owner;
    }

    public IMetadataProperty MetadataProperty { get; }

    public bool HasCustomAttribute(string attributeName) => MetadataProperty.HasCustomAttribute(attributeName);
    public IReadOnlyList<IMetadataCustomAttributeLite> CustomAttributes => MetadataProperty.CustomAttributes.Select(JetMetadataToLite.ToLite).ToArray();
    public string Name => MetadataProperty.Name;
    public bool IsSpecialName => (MetadataProperty.Attributes & PropertyAttributes.SpecialName) != 0;
    public bool IsRTSpecialName => (MetadataProperty.Attributes & PropertyAttributes.RTSpecialName) != 0;
    public IMetadataTypeLite DeclaringType => ((IMetadataType) myOwner ?? MetadataProperty.DeclaringType.ToClassType()).ToLite();
    /// <summary>
    /// Puts the owner's generic arguments into the declared property type, the same way the field
    /// wrapper does.
    /// </summary>
    public IMetadataTypeLite Type => MetadataProperty.Type.SubstituteGenericArguments(JetMetadataTypeLite.SubstitutionOf(myOwner)).ToLite();
    /// <summary>
    /// The owner passed on may be null; JetMetadataToLite then sees the accessor through the
    /// method's own declaring type.
    /// </summary>
    public IMetadataMethodLite Getter => MetadataProperty.Getter?.ToLite(myOwner);
    public IMetadataMethodLite Setter => MetadataProperty.Setter?.ToLite(myOwner);

    /// <summary>An indexer's getter takes its indices; its setter takes them and the value.</summary>
    public bool IsIndexer() => MetadataProperty.Getter != null ? MetadataProperty.Getter.Parameters.Length > 0 : MetadataProperty.Setter?.Parameters.Length > 1;

    public MetadataToken MetadataToken => MetadataProperty.Token;
  }
}
