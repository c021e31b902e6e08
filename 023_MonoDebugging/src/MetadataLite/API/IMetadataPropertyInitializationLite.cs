/*
 * Pairs a property with the value an attribute invocation assigns to it.
 */
namespace Mono.Debugging.MetadataLite.API
{
  public interface IMetadataPropertyInitializationLite
  {
    IMetadataPropertyLite Property { get; }
    IMetadataAttributeValueLite Value { get; }
  }
}
