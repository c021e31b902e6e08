using Mono.Debugging.Backend.Values.ValueReferences;
using JetBrains.Annotations;

namespace Mono.Debugging.MetadataLite.API
{
  /// <summary>
  /// Represents value of constructor's fixed argument or property/field default value
  /// </summary>
  public interface IMetadataAttributeValueLite
  {
    /// <summary>
    /// May be null; callers must then read the type from Value itself.
    /// </summary>
    [CanBeNull]
    IMetadataTypeLite Type { get; }

    object Value { get; }
  }
}
