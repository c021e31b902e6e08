using System.Collections.Generic;
using JetBrains.Annotations;

namespace Mono.Debugging.MetadataLite.API
{
  /// <summary>
  /// Represents attribute's invocation, as regular method invocations with arguments,
  /// property initializers and field initializers
  /// </summary>
  public interface IMetadataCustomAttributeLite
  {
    /// <summary>
    /// May be null even when ConstructorArguments is filled, so check before use.
    /// </summary>
    [CanBeNull]
    IMetadataMethodLite UsedConstructor { get; }

    /// <summary>
    /// Positional constructor arguments only; named field and property assignments are kept in the
    /// two lists below.
    /// </summary>
    IReadOnlyList<IMetadataAttributeValueLite> ConstructorArguments { get; }

    IReadOnlyList<IMetadataFieldInitializationLite> InitializedFields { get; }

    IReadOnlyList<IMetadataPropertyInitializationLite> InitializedProperties { get; }
  }
}
