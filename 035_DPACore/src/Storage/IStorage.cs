/*
 * Extends a storage scope with a non-null child scope for each build configuration.
 */
using DPA.Core.Model;
using JetBrains.Annotations;

namespace DPA.Core.Storage
{
  public interface IStorage : IStorageScope
  {
    [NotNull]
    IStorageScope GetBuildConfigurationStorageScope(BuildConfigurationInfo info);
  }
}
