/*
 * Wraps a host reader's custom attribute for the lite metadata API. Each property read wraps the
 * constructor, the arguments and the named initializations anew, so every read builds fresh arrays
 * and fresh wrappers.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.JetMetadataLite
{
  public class JetMetadataCustomAttributeLite : IMetadataCustomAttributeLite
  {
    private readonly IMetadataCustomAttribute myAttribute;

    public JetMetadataCustomAttributeLite(IMetadataCustomAttribute attribute)
    {
      myAttribute = attribute;
    }

    /// <summary>
    /// With a null owner, the constructor is seen through its own declaring type; an attribute with
    /// no constructor gives null.
    /// </summary>
    public IMetadataMethodLite UsedConstructor => myAttribute.UsedConstructor?.ToLite(null);

    public IReadOnlyList<IMetadataAttributeValueLite> ConstructorArguments =>
      myAttribute.ConstructorArguments.Select(JetMetadataToLite.ToLite).ToArray();

    public IReadOnlyList<IMetadataFieldInitializationLite> InitializedFields =>
      myAttribute.InitializedFields.Select(f => new JetMetadataFieldInitializationLite(f.Field.ToLite(null), f.Value.ToLite())).ToArray();

    public IReadOnlyList<IMetadataPropertyInitializationLite> InitializedProperties =>
      myAttribute.InitializedProperties.Select(p => new JetMetadataPropertyInitializationLite(p.Property.ToLite(null), p.Value.ToLite())).ToArray();
  }
}
