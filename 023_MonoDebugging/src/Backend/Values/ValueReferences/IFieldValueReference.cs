/*
 * Narrows a metadata entity value reference to a field, exposing the field's metadata.
 */
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueReferences {
  public interface IFieldValueReference : IMetadataEntityValueReference{
    IMetadataFieldLite Field { get; }
  }
}
