/*
 * Narrows a metadata entity value reference to a property, exposing the property's metadata.
 */
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueReferences {
  public interface IPropertyValueReference : IMetadataEntityValueReference{
    IMetadataPropertyLite Property { get; }
  }
}
