/*
 * Reports the metadata type of a TValue, which must not be null.
 */
using Mono.Debugging.MetadataLite.API;
using JetBrains.Annotations;

namespace Mono.Debugging.MetadataLite.Services
{
  public interface IValueMetadataProvider<in TValue>
  {
    IMetadataTypeLite GetValueType([NotNull] TValue value);
  }
}
