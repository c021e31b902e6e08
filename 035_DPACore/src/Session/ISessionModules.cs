/*
 * Tracks a session's modules. Metadata modules can be looked up by managed module index or by
 * MVID, and a persisted Module can be recorded against an index. New metadata modules are
 * announced by signal, and ReadModules reads them.
 */
using System;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.Model;
using DPA.Core.Model.Session;
using JetBrains.Collections.Viewable;
using JetBrains.Util.DataStructures;

namespace DPA.Core.Session
{
  public interface ISessionModules
  {
    /// <summary>
    /// Held in a ChunkList of MetadataModule.
    /// </summary>
    ChunkList<MetadataModule> MetadataModules { get; }
    MetadataModule GetMetadataModule(int managedModuleIndex);

    /// <summary>
    /// Looks up by MVID and reports a miss through the bool instead of throwing.
    /// </summary>
    bool TryGetMetadataModule(Guid managedModuleMvid, out MetadataModule metadataModule);
    bool IsModulePersisted(int managedModuleIndex);

    bool TryGetModuleMvid(Module module, out Guid mvid);

    /// <summary>
    /// Pairs with SetPersistedModule, which records the value that this method reads back by the
    /// same index.
    /// </summary>
    bool TryGetPersistedModule(int managedModuleIndex, out Module module);
    void SetPersistedModule(int managedModuleIndex, Module module);

    ISignal<MetadataModule> OnMetadataModuleLoad { get; }

    void ReadModules();
  }
}
