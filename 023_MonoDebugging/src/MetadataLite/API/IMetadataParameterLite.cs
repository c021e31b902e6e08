/*
 * One method parameter: its name, position, type and a default value that can be null.
 */
using JetBrains.Annotations;

namespace Mono.Debugging.MetadataLite.API
{
  public interface IMetadataParameterLite
  {
    string Name { get; }

    int Index { get; }

    IMetadataTypeLite Type { get; }

    [CanBeNull]
    object DefaultValue { get; }
  }
}
