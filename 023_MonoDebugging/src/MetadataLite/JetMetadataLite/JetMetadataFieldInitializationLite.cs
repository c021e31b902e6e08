/*
 * Pairs a named field of a custom attribute with the value it is set to, as
 * JetMetadataCustomAttributeLite builds them.
 */
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.MetadataLite.JetMetadataLite
{
  public class JetMetadataFieldInitializationLite : IMetadataFieldInitializationLite
  {
    public JetMetadataFieldInitializationLite(IMetadataFieldLite field, IMetadataAttributeValueLite value)
    {
      Field = field;
      Value = value;
    }

    public IMetadataFieldLite Field { get; }
    public IMetadataAttributeValueLite Value { get; }
  }
}
