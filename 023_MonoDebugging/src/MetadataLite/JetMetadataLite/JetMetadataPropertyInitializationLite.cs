/*
 * Pairs a named property of a custom attribute with the value it is set to; KnownAttributesEx
 * reads these to set writable properties on the rebuilt attribute.
 */
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.JetMetadataLite
{
  public class JetMetadataPropertyInitializationLite : IMetadataPropertyInitializationLite
  {
    public JetMetadataPropertyInitializationLite(IMetadataPropertyLite property, IMetadataAttributeValueLite value)
    {
      Property = property;
      Value = value;
    }

    public IMetadataPropertyLite Property { get; }
    public IMetadataAttributeValueLite Value { get; }
  }
}
