/*
 * A value reference that may point at a metadata entity, though the entity itself can be null.
 */
using JetBrains.Annotations;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueReferences {
  public interface IMetadataEntityValueReference : IValueReference{
    [CanBeNull]
    IMetadataEntityLite Entity { get; }
  }
}
