/*
 * Describes an assembly by its Mvid plus an optional name, full name and metadata token; instances
 * compare through IEquatable.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;

namespace Mono.Debugging.MetadataLite.API
{
  public interface IMetadataAssemblyLite : IEquatable<IMetadataAssemblyLite>
  {
    [NotNull]
    Guid Mvid { get; }

    [CanBeNull]
    string Name { get; }

    [CanBeNull]
    string FullName { get; }

    MetadataToken? MetadataToken { get; }
  }
}
