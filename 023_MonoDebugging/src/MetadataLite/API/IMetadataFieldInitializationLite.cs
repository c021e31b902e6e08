/*
 * Pairs a field with the value an attribute invocation assigns to it.
 */
namespace Mono.Debugging.MetadataLite.API
{
  public interface IMetadataFieldInitializationLite
  {
    IMetadataFieldLite Field { get; }
    IMetadataAttributeValueLite Value { get; }
  }
}
