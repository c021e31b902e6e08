/*
 * Maintains a per-session table of managed modules indexed by managed module index, filled from
 * ETW module records. When streaming sections load, their readers are captured. When the CLR
 * events finish, every pending record is read and turned into a MetadataModule; this class's
 * signal fires first, then the CLR module-load signal. A parallel table holds persisted model
 * modules at the same indices. Two dictionaries link a module's Mvid to its index and a model
 * module's id to its Mvid. Both tables grow on demand, and the metadata table fills gaps with
 * empty placeholder entries.
 */
using System;
using System.Collections.Generic;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.V2;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Module;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Logging;

namespace DPA.Core.Session.Impl
{
  public class SessionModules : ISessionModules
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<SessionModules>();
    [NotNull] private readonly IClrEvents myClrEvents;
    /// <summary>
    /// Indexed by managed module index; slots without a load record hold placeholders with empty
    /// paths and an empty Mvid.
    /// </summary>
    public ChunkList<MetadataModule> MetadataModules { get; } =
      new ChunkList<MetadataModule>(useMemoryBarrier: false);
    /// <summary>
    /// Slots stay null until SetPersistedModule fills them, which is how IsModulePersisted tells
    /// persisted modules apart.
    /// </summary>
    private ChunkList<Model.Module> ModelModules { get; } =
      new ChunkList<Model.Module>(useMemoryBarrier: false);

    private IStreamingSectionEnumerator<ETWUnorderedManagedModule> myETWUnorderedManagedModuleReader;
    private ETWManagedModuleDataSection myETWModuleDataReader;

    public ISignal<MetadataModule> OnMetadataModuleLoad { get; } = new Signal<MetadataModule>();

    /// <summary>
    /// Filled only for modules whose metadata entry had a non-empty Mvid at the time they were
    /// persisted.
    /// </summary>
    private readonly Dictionary<ModuleId, Guid> myMvidsByModuleId = new();
    /// <summary>
    /// Maps an Mvid to the last index that loaded with it; empty Mvids are never stored.
    /// </summary>
    private readonly Dictionary<Guid, int> myModulesByMvid = new();

    public SessionModules([NotNull] IClrEvents clrEvents, IStreamingSections streamingSections, Lifetime lifetime)
    {
      myClrEvents = clrEvents;
      streamingSections.SectionsLoaded.Advise_RaisingFront(lifetime, () =>
      {
        myETWUnorderedManagedModuleReader = streamingSections.ETWUnorderedManagedModuleReader;
        myETWModuleDataReader = streamingSections.ETWModuleDataReader;
      });

      // If sections never loaded, the reader is still null and reading is skipped.
      clrEvents.EventsFinished.Advise(lifetime, _ =>
      {
        if (myETWUnorderedManagedModuleReader != null)
        {
          ourLogger.Verbose("ReadModules on EventsFinished");
          ReadModules();
        }
      });
    }

    /// <summary>
    /// Must run only after SectionsLoaded has assigned both readers.
    /// </summary>
    public void ReadModules()
    {
      while (myETWUnorderedManagedModuleReader.MoveNext())
      {
        var etwUnorderedManagedModule = myETWUnorderedManagedModuleReader.Current;
        // An offset of 0 means there is no data record, so the default value is used and its
        // ILPath is whatever an empty record holds.
        var etwManagedModuleData = etwUnorderedManagedModule.Offset != 0
          ? myETWModuleDataReader.ReadAt(etwUnorderedManagedModule.Offset)
          : default;

        ourLogger.Trace(
          $"ReadModules Id: {etwUnorderedManagedModule.Index}, {etwUnorderedManagedModule}, {etwManagedModuleData}");

        // No PDB path is known from these records, so an empty string is passed and every module
        // is tagged as CLR.
        var moduleLoad = new ModuleLoad((int) etwUnorderedManagedModule.Index, etwManagedModuleData.ILPath,
          string.Empty, EngineType.Clr);
        var metadataModule = ProcessModuleLoad(moduleLoad);
        // Both signals fire after the table slot is replaced, so handlers can already look the
        // module up by index.
        OnMetadataModuleLoad.Fire(metadataModule);
        myClrEvents.OnModuleLoad.Fire(moduleLoad);
      }
    }

    /// <summary>
    /// Grows the table to at least newCount entries and fills only the new slots. For example, with
    /// Count 3 and newCount 6, slots 3, 4 and 5 get placeholders; with newCount 2 nothing happens.
    /// </summary>
    private void CheckExtendModules(int newCount)
    {
      if (MetadataModules.Count >= newCount)
        return;

      var count = MetadataModules.Count;
      MetadataModules.Extend(newCount);
      for (var i = count; i < MetadataModules.Count; i++)
        MetadataModules[i] =
          new MetadataModule(FileSystemPath.Empty, FileSystemPath.Empty, Guid.Empty, null, EngineType.Clr);
    }

    private MetadataModule ProcessModuleLoad(ModuleLoad moduleLoad)
    {
      var index = moduleLoad.ManagedModuleIndex;
      CheckExtendModules(index + 1);
      var path = FileSystemPath.TryParse(moduleLoad.IlPath);
      // Keeps the Methods of the entry previously at this index, so data attached to a placeholder
      // before the load record survives.
      var metadataModule = new MetadataModule(
        path,
        FileSystemPath.TryParse(moduleLoad.ManagedPdbBuildPath),
        null,
        MetadataModules[index].Methods, moduleLoad.Engine);

      MetadataModules[index] = metadataModule;
      // Only a non-empty Mvid is indexed, so lookups by Mvid never return placeholders.
      if (metadataModule.Mvid != Guid.Empty)
      {
        myModulesByMvid[metadataModule.Mvid] = index;
      }

      return metadataModule;
    }

    /// <summary>
    /// Any non-negative index returns an entry, growing the table with a placeholder if needed, so
    /// callers cannot tell an unloaded module from a loaded one here.
    /// </summary>
    public MetadataModule GetMetadataModule(int managedModuleIndex)
    {
      CheckExtendModules(managedModuleIndex + 1);
      return MetadataModules[managedModuleIndex];
    }

    public bool TryGetMetadataModule(Guid managedModuleMvid, out MetadataModule metadataModule)
    {
      if (!myModulesByMvid.TryGetValue(managedModuleMvid, out var index))
      {
        metadataModule = default;
        return false;
      }

      metadataModule = GetMetadataModule(index);
      return true;
    }

    public bool IsModulePersisted(int managedModuleIndex) =>
      managedModuleIndex < ModelModules.Count && ModelModules[managedModuleIndex] != null;

    public bool TryGetModuleMvid(Model.Module module, out Guid mvid)
    {
      return myMvidsByModuleId.TryGetValue(module.Id, out mvid);
    }

    public bool TryGetPersistedModule(int managedModuleIndex, out Model.Module module)
    {
      if (ModelModules.Count <= managedModuleIndex)
      {
        module = null;
        return false;
      }

      module = ModelModules[managedModuleIndex];
      return module != null;
    }

    /// <summary>
    /// Grows the model table as needed. It also records the module id to Mvid mapping, but only if
    /// the metadata entry already has an Mvid; the GetMetadataModule call may add placeholders to
    /// the metadata table.
    /// </summary>
    public void SetPersistedModule(int managedModuleIndex, Model.Module module)
    {
      if (ModelModules.Count <= managedModuleIndex)
        ModelModules.Extend(managedModuleIndex + 1);

      ModelModules[managedModuleIndex] = module;

      var metadataModule = GetMetadataModule(managedModuleIndex);
      if (metadataModule.Mvid != Guid.Empty)
      {
        myMvidsByModuleId[module.Id] = metadataModule.Mvid;
      }
    }
  }
}
