using JetBrains.Metadata.Reader.API;
using JetBrains.Annotations;
using Debugger.Common.MetadataAndPdb;

namespace Mono.Debugging.Tools
{
  public interface IMetadataStorage : Mono.Debugging.Metadata.IMetadataHolder
  {
    /// <summary>Gets the metadata loader associated with this application domain.</summary>
    /// <returns>
    /// The metadata loader associated with this application domain.
    /// </returns>
    MetadataLoader MetadataLoader { get; }

  }

  public interface IMetadataStorage<TModule> : IMetadataStorage where TModule : class
  {
    /// <summary>
    /// Null when no metadata is stored for the module.
    /// </summary>
    [CanBeNull]
    DebuggerModuleMetadata GetModuleMetadata([NotNull] TModule module);

    /// <summary>
    /// Discards stored metadata for this module only.
    /// </summary>
    void ClearMetadataForModule([NotNull] TModule module);
  }
}
