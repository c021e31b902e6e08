/*
 * Builds a session-wide table of managed methods, keyed by managed method index, by reading three
 * parallel ETW streaming sections in lockstep. Each record becomes a MethodLoad, which is stored
 * as a MetadataMethod, registered under its token in its metadata module, given sequence points
 * from that module's PDB and then fired on OnMethodLoad. IL-to-native offsets arrive separately
 * through OnMethodOffsets, and module loads refresh the sequence points of methods already
 * registered in that module. Reading is lazy: it starts when rundown finishes, when a token lookup
 * misses, or when a caller searches for a token. Side tables hold async declaration links,
 * persisted model methods and IL body hashes.
 */
using System.Collections.Generic;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Storage.Dal;
using DPA.Core.Util;
using JetBrains.Annotations;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Function;
using JetBrains.DotTrace.Dal.Timeline.NewMetadata.Readers.ETW.Managed.Module;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.Logging;
using SequencePoint = DPA.Core.Model.Session.SequencePoint;

namespace DPA.Core.Session.Metadata
{
  [UsedImplicitly]
  public class SessionMethods : ISessionMethods
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<SessionMethods>();

    [NotNull] private readonly IClrEvents myClrEvents;
    private readonly ISessionModules mySessionModules;
    /// <summary>
    /// Maps an async method's managed index to the managed index of its declaration; entries are
    /// only written by SetAsyncMethodDeclaration, with no check that either index is loaded.
    /// </summary>
    private readonly Dictionary<int, int> myAsyncMethodDeclarations = new Dictionary<int, int>();
    /// <summary>
    /// Keyed by the persisted Method's Id rather than by managed index, so a hash can only be
    /// stored after SetPersistedMethod has run for that index.
    /// </summary>
    private readonly Dictionary<MethodId, MethodBodyHash> myIlHashByMethodId = new Dictionary<MethodId, MethodBodyHash>();

    /// <summary>
    /// Count of records consumed so far; it is passed as the first MethodLoad argument and logged
    /// as the Id, so the order in which records are read determines that value.
    /// </summary>
    private int myReadMethodsCount;
    /// <summary>
    /// The three readers are assumed to be aligned, with the nth record of each describing the same
    /// method; all three stay null until SectionsLoaded fires.
    /// </summary>
    private IStreamingSectionEnumerator<ETWManagedFunction> myETWManagedFunctionReader;
    private IStreamingSectionEnumerator<ETWManagedFunctionResolveData> myETWManagedFunctionResolveDataReader;
    private IStreamingSectionEnumerator<ETWManagedFunctionData> myETWManagedFunctionDataReader;
    public SessionMethods(Lifetime lifetime, [NotNull] IClrEvents clrEvents, [NotNull] ISessionModules sessionModules, IStreamingSections streamingSections)
    {
      myClrEvents = clrEvents;
      mySessionModules = sessionModules ?? throw new System.ArgumentNullException("sessionModules");

      mySessionModules.OnMetadataModuleLoad.Advise(lifetime, ProcessModuleLoad);
      clrEvents.OnMethodOffsets.Advise(lifetime, ProcessMethodOffsets);
      // The readers are captured only when the sections finish loading, so every reading path
      // below depends on this callback having run.
      streamingSections.SectionsLoaded.Advise_RaisingFront(lifetime, () =>
      {
        myETWManagedFunctionReader = streamingSections.ETWManagedFunctionReader;
        myETWManagedFunctionResolveDataReader = streamingSections.ETWManagedFunctionResolveDataReader;
        myETWManagedFunctionDataReader = streamingSections.ETWManagedFunctionDataReader;
      });

      clrEvents.RundownFinished.Advise(lifetime, r =>
      {
        // If rundown finishes before the sections are loaded, nothing is read here; later lookups
        // then do the reading.
        if (myETWManagedFunctionReader != null)
        {
          ourLogger.Verbose($"ProcessAllMethods on RundownFinished");
          ProcessAllMethods();
        }
      });
    }

    /// <summary>
    /// These lists are indexed by managed method index and grown on demand with Extend, so slots
    /// for indices not yet loaded hold default values.
    /// </summary>
    private ChunkList<MetadataMethod> MetadataMethods { get; } = new ChunkList<MetadataMethod>(false, int.MaxValue, 84500);
    /// <summary>
    /// Persisted model methods by managed index, filled only through SetPersistedMethod.
    /// </summary>
    private Dictionary<int, Method> ModelMethods { get; } = new Dictionary<int, Method>();
    private ChunkList<SequencePoint[]> SequencePoints { get; } = new ChunkList<SequencePoint[]>(false, int.MaxValue, 84500);
    private ChunkList<ILToNativeMap?> ILToNativeMaps { get; } = new ChunkList<ILToNativeMap?>(false, int.MaxValue, 84500);

    /// <summary>
    /// The resolve-data reader acts as the cursor for all three readers. On the first call it steps
    /// onto the first record, and the other two readers are advanced with it; their MoveNext
    /// results are ignored, so equal section lengths are assumed. It returns false when the resolve
    /// section has no records.
    /// </summary>
    private bool TrySetCurrentMethod()
    {
      if (myETWManagedFunctionResolveDataReader.HasCurrent)
      {
        return true;
      }

      if (!myETWManagedFunctionResolveDataReader.MoveNext())
      {
        return false;
      }

      myETWManagedFunctionReader.MoveNext();
      myETWManagedFunctionDataReader.MoveNext();

      return true;
    }

    /// <summary>
    /// All three readers advance together so that they stay aligned on the same method.
    /// </summary>
    private void MoveNextMethod()
    {
      myETWManagedFunctionReader.MoveNext();
      myETWManagedFunctionResolveDataReader.MoveNext();
      myETWManagedFunctionDataReader.MoveNext();
    }

    /// <summary>
    /// Consumes every remaining record; because the cursor persists between calls, records that
    /// were already loaded are not loaded again.
    /// </summary>
    public void ProcessAllMethods()
    {
      if (!TrySetCurrentMethod())
      {
        return;
      }

      while (myETWManagedFunctionResolveDataReader.HasCurrent)
      {
        LoadCurrentMethod();
        myReadMethodsCount++;

        MoveNextMethod();
      }
    }

    /// <summary>
    /// Stops right after the first record whose token and module MVID both match, with the cursor
    /// already past it. For example, if the match is the third remaining record, three methods are
    /// loaded and the index is taken from the third, and the next call resumes at the fourth.
    /// </summary>
    public bool ProcessMethodsUntilMetadataToken(System.Guid mvid, MetadataToken methodToken, out int managedMethodIndex)
    {
      managedMethodIndex = -1;
      if (!TrySetCurrentMethod())
      {
        return false;
      }

      while (myETWManagedFunctionResolveDataReader.HasCurrent)
      {
        var methodLoad = LoadCurrentMethod();
        myReadMethodsCount++;

        MoveNextMethod();

        // The cheap token comparison runs first, so the module lookup happens only for records
        // whose token matches.
        if (methodLoad.Token == methodToken)
        {
          if (mySessionModules.GetMetadataModule(methodLoad.ManagedModuleIndex).Mvid == mvid)
          {
            managedMethodIndex = methodLoad.ManagedMethodIndex;
            return true;
          }
        }
      }

      return false;
    }

    public void ProcessMethodsUntilCallTreeNodeIndex(int callTreeNodeIndex)
    {
      ProcessAllMethods();
    }

    private MethodLoad LoadCurrentMethod()
    {
      var currentFunction = myETWManagedFunctionReader.Current;
      var currentFunctionData = myETWManagedFunctionDataReader.Current;
      var functionResolveData = myETWManagedFunctionResolveDataReader.Current;

      ourLogger.Trace($"{nameof(LoadCurrentMethod)} Id: {myReadMethodsCount}, {currentFunction}, {currentFunctionData}, {functionResolveData}");
      // Modules are read first so that the module named by ModuleUID exists when ProcessMethodLoad
      // calls GetMetadataModule.
      mySessionModules.ReadModules();

      var methodLoad = new MethodLoad(myReadMethodsCount, (int)currentFunction.ModuleUID.Index, currentFunction.Token.Value,
        functionResolveData.Size, functionResolveData.StartAddress, currentFunctionData.NamespaceWithClass, currentFunctionData.Method, currentFunctionData.Signature, functionResolveData.CallTreeOffset);
      // The load is stored before it is fired, so OnMethodLoad subscribers can already query this
      // method through GetMetadataMethod and TryGetSequencePoints.
      ProcessMethodLoad(methodLoad);

      myClrEvents.OnMethodLoad.Fire(methodLoad);

      return methodLoad;
    }

    /// <summary>
    /// Offsets can arrive before the method's load record, so the list is grown to make the index
    /// valid; a later offsets event for the same index overwrites the earlier one.
    /// </summary>
    private void ProcessMethodOffsets(MethodOffsets methodOffsets)
    {
      if (ILToNativeMaps.Count <= methodOffsets.ManagedMethodIndex)
      {
        ILToNativeMaps.Extend(methodOffsets.ManagedMethodIndex + 1);
      }

      ILToNativeMaps[methodOffsets.ManagedMethodIndex] = new ILToNativeMap(methodOffsets.IlOffsets, methodOffsets.NativeOffsets);
    }

    private void ProcessModuleLoad(MetadataModule metadataModule)
    {
      // Gives sequence points from the newly loaded module's PDB to every method already
      // registered in that module's token map.
      foreach (var (methodToken, methodIndex) in metadataModule.Methods)
      {
        SequencePoints[methodIndex] = metadataModule.ModulePdb.GetSequencePoints(methodToken);
      }
    }

    private void ProcessMethodLoad(MethodLoad methodLoad)
    {
      var methodIndex = methodLoad.ManagedMethodIndex;
      // MetadataMethods and SequencePoints grow together because they share a count; for example,
      // index 5 with Count 3 extends both to 6. ILToNativeMaps is checked separately because
      // ProcessMethodOffsets may already have grown it.
      if (MetadataMethods.Count <= methodIndex)
      {
        MetadataMethods.Extend(methodIndex + 1);
        SequencePoints.Extend(methodIndex + 1);
      }

      if (ILToNativeMaps.Count <= methodIndex)
      {
        ILToNativeMaps.Extend(methodIndex + 1);
      }

      MetadataMethods[methodIndex] = new MetadataMethod(methodLoad);

      var metadataModule = mySessionModules.GetMetadataModule(methodLoad.ManagedModuleIndex);
      // Registering token to index is what lets TryGetMetadataMethod find this method; a repeated
      // token overwrites the earlier index.
      metadataModule.Methods[methodLoad.Token] = methodIndex;

      SequencePoints[methodIndex] = metadataModule.ModulePdb.GetSequencePoints(methodLoad.Token);
    }

    public void LogStackFrameResolveInfo(int managedMethodIndex, int nativeOffset, int ilOffset, int? ilNextOffset, bool accurateNext, JoinedSequencePoint? sequencePoint)
    {
      ourLogger.Trace($@"{nativeOffset:x8} -> {ilOffset:x8} ({ilNextOffset ?? -1:x8}, {accurateNext}), {sequencePoint}");
      // An index beyond the loaded methods only logs a warning and skips the offset and
      // sequence-point dumps.
      if (MetadataMethods.Count <= managedMethodIndex)
      {
        ourLogger.Warn($"managedMethodIndex {managedMethodIndex} is out of range {MetadataMethods.Count}");
        return;
      }

      ourLogger.Trace(MetadataMethods[managedMethodIndex].MethodNameParts.ToString());

      if (ILToNativeMaps.Count > managedMethodIndex)
      {
        if (ILToNativeMaps[managedMethodIndex] is { } map)
        {
          for (int j = 0; j < map.NativeOffsets.Length; j++)
          {
            ourLogger.Trace($"{map.NativeOffsets[j]:x8} {map.IlOffsets[j]:x8}");
          }
        }
      }

      if (SequencePoints.Count > managedMethodIndex && SequencePoints[managedMethodIndex] is { } sequencePoints)
      {
        for (int i = 0; i < sequencePoints.Length; i++)
        {
          ourLogger.Trace($"{sequencePoints[i]}");
        }
      }
    }

    /// <summary>
    /// Returns false both when the index is past the list and when the slot is null because no
    /// offsets event has arrived for it.
    /// </summary>
    public bool TryGetILToNativeMap(int managedMethodIndex, out ILToNativeMap iLToNativeMap)
    {
      iLToNativeMap = default;
      if (ILToNativeMaps.Count <= managedMethodIndex)
      {
        return false;
      }

      var value = ILToNativeMaps[managedMethodIndex];
      if (value is null)
      {
        return false;
      }

      iLToNativeMap = value.Value;
      return true;
    }

    /// <summary>
    /// A null slot, either a gap left by Extend or a method without PDB data, makes this return
    /// false.
    /// </summary>
    public bool TryGetSequencePoints(int managedMethodIndex, out SequencePoint[] sequencePoints)
    {
      sequencePoints = null;
      if (SequencePoints.Count <= managedMethodIndex)
      {
        return false;
      }

      sequencePoints = SequencePoints[managedMethodIndex];

      return sequencePoints != null;
    }

    /// <summary>
    /// Tries the methods already loaded first. On a miss it reads all remaining records and then
    /// retries once, returning -1 if the method is still unknown.
    /// </summary>
    public bool TryGetMetadataMethod(System.Guid mvid, MetadataToken methodToken, out int managedMethodIndex)
    {
      if (mySessionModules.TryGetMetadataModule(mvid, out var metadataModule))
      {
        if (metadataModule.Methods.TryGetValue(methodToken, out managedMethodIndex))
        {
          return true;
        }
      }

      ProcessAllMethods();

      if (mySessionModules.TryGetMetadataModule(mvid, out metadataModule))
      {
        if (metadataModule.Methods.TryGetValue(methodToken, out managedMethodIndex))
        {
          return true;
        }
      }

      managedMethodIndex = -1;
      return false;
    }

    public void SetAsyncMethodDeclaration(int managedMethodIndex, int declarationManagedMethodIndex)
    {
      ourLogger.Trace($"SetAsyncMethodDeclaration {managedMethodIndex}->{declarationManagedMethodIndex}");
      myAsyncMethodDeclarations[managedMethodIndex] = declarationManagedMethodIndex;
    }

    public bool TryGetAsyncMethodDeclaration(int managedMethodIndex, out int declarationManagedMethodIndex)
    {
      return myAsyncMethodDeclarations.TryGetValue(managedMethodIndex, out declarationManagedMethodIndex);
    }

    public bool IsMethodPersisted(int managedMethodIndex)
    {
      return ModelMethods.ContainsKey(managedMethodIndex);
    }

    public void SetMethodIlHash(int managedMethodIndex, MethodBodyHash hash)
    {
      // The Dictionary indexer throws KeyNotFoundException if the method has not been persisted
      // yet.
      myIlHashByMethodId[ModelMethods[managedMethodIndex].Id] = hash;
    }

    public bool TryGetMethodIlHash(Method method, out MethodBodyHash hash)
    {
      return myIlHashByMethodId.TryGetValue(method.Id, out hash);
    }

    public bool TryGetPersistedMethod(int managedMethodIndex, out Method method)
    {
      return ModelMethods.TryGetValue(managedMethodIndex, out method);
    }

    public void SetPersistedMethod(int managedMethodIndex, Method method)
    {
      ModelMethods[managedMethodIndex] = method;
    }

    public MetadataMethod GetMetadataMethod(int managedMethodIndex)
    {
      // The index must be below Count; an index inside a gap left by Extend returns an unset
      // entry.
      return MetadataMethods[managedMethodIndex];
    }
  }
}
