/*
 * Answers heap-view queries against a FetchedHeapObjects snapshot. It looks up a single object by
 * address, lists the instances of a type either exactly or together with descendant types, and
 * summarizes the heap per type. Instance queries run through one iterator, GetInstances, which
 * applies optional paging and builds references lazily. Each candidate goes through
 * CreateReference, which re-reads the object's type id and layout from the live process. Objects
 * that fail either read are dropped, and a type-id mismatch with the snapshot throws. The per-type
 * summary is built eagerly into a list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using JetBrains.Interop.WinApi;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.HeapView;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Win32.TypeSystem;

namespace Mono.Debugging.Win32.HeapView {
  internal class CorHeapViewQueries {
    private CorDebuggerSession mySession;
    private CorTypeUniverse myTypeUniverse;
    private CorHeapValueRoleFactory myHeapValueRoleFactory;

    public CorHeapViewQueries([NotNull] CorDebuggerSession corDebuggerSession,
                              [NotNull] CorTypeUniverse typeUniverse,
                              [NotNull] CorHeapValueRoleFactory corHeapValueRoleFactory) {
      mySession = corDebuggerSession;
      myTypeUniverse = typeUniverse;
      myHeapValueRoleFactory = corHeapValueRoleFactory;
    }

    [CanBeNull]
    public IValueReference GetAtAddress([NotNull] ICorDebugProcess5 process, [NotNull] FetchedHeapObjects fetchedHeapObjects,
                                        ulong address) {
      var heapObject = fetchedHeapObjects.GetAtAddress(address);
      if (heapObject == null)
        return null;
      return CreateReference(process, heapObject.Value);
    }

    [NotNull]
    public IEnumerable<CorHeapValueReference> GetInstancesOf([NotNull] ICorDebugProcess5 process,
                                                             [NotNull] FetchedHeapObjects fetchedHeapObjects,
                                                             [NotNull] IMetadataTypeLite metadataType,
                                                             Paging? paging) {
      
      // The provider lambda defers the snapshot lookup until the caller starts enumerating.
      return GetInstances(process, () => fetchedHeapObjects.GetInstancesOf(metadataType), paging);
    }

    [NotNull]
    public IEnumerable<CorHeapValueReference> GetInstancesAndDescendantsOf([NotNull] ICorDebugProcess5 process,
                                                                           [NotNull] FetchedHeapObjects fetchedHeapObjects,
                                                                           [NotNull] IMetadataTypeLite metadataType,
                                                                           Paging? paging) {
      return GetInstances(process, () => fetchedHeapObjects.GetInstancesAndDescendantsOf(metadataType), paging);
    }

    /// <summary>
    /// Unlike the instance queries, this builds the full list at once and checks cancellation
    /// before each type node.
    /// </summary>
    public IEnumerable<ManagedHeapTypeInfo> CreateHeapTypeInformation(
        [NotNull] FetchedHeapObjects fetchedHeapObjects,
        CancellationToken token) {
      var result = new List<ManagedHeapTypeInfo>();
      // Each node carries the type's object count and total size as aggregated in the snapshot.
      foreach (var node in fetchedHeapObjects.GetAllObjects()) {
        token.ThrowIfCancellationRequested();
        var heapTypeInfo = new ManagedHeapTypeInfo(
            node.MetadataType,
            node.Count,
            node.Size
        );

        result.Add(heapTypeInfo);
      }

      return result;
    }

    [NotNull]
    private IEnumerable<CorHeapValueReference> GetInstances(
        [NotNull] ICorDebugProcess5 process,
        [NotNull] Func<IList<HeapObjectEntry>> heapObjectsProvider,
        Paging? paging) {
      // Runs on the first MoveNext because GetInstances is an iterator.
      var heapObjects = heapObjectsProvider();
      // Paging is applied to snapshot positions, before any objects are dropped.
      var (@from, to) = GetFromAndTo(paging, heapObjects.Count);
      for (var i = @from; i < to; i++) {
        var valueReference = CreateReference(process, heapObjects[i]);
        // Dropped objects are not replaced, so a page can yield fewer than its Count.
        if (valueReference != null) {
          yield return valueReference;
        }
      }
    }

    [CanBeNull]
    private CorHeapValueReference CreateReference([NotNull] ICorDebugProcess5 process, HeapObjectEntry heapObjectEntry) {
      var heapObject = heapObjectEntry.Object;
      var type = heapObject.type;

      // The type id is queried again at the object's address; a failure drops the object instead
      // of throwing.
      if (process.GetTypeID(heapObject.address, out var typeId).FAILED())
        return null;
      // A failed layout lookup also drops the object.
      if (process.GetTypeLayout(typeId, out var typeLayout).FAILED())
        return null;

      // A type id that differs from the snapshot's throws and stops the whole enumeration.
      if (type.token1 != typeId.token1 || type.token2 != typeId.token2) {
        throw new InvalidOperationException("Failed typeid");
      }

      return new CorHeapValueReference(heapObject, heapObjectEntry.CorDebugType,
        heapObjectEntry.MetadataType, process, myTypeUniverse, myHeapValueRoleFactory,
        mySession);
    }

    /// <summary>
    /// With no paging the whole list is covered; for example, StartIndex 40 and Count 20 over 50
    /// objects gives (40, 50).
    /// </summary>
    private static (int from, int to) GetFromAndTo(Paging? userPassedPaging, int totalObjectsCount) {
      if (!userPassedPaging.HasValue) {
        return (0, totalObjectsCount);
      }

      var paging = userPassedPaging.Value;
      // Only the end is clamped; a StartIndex at or beyond the total yields from >= to, so the
      // loop produces nothing.
      return (paging.StartIndex, Math.Min(paging.StartIndex + paging.Count, totalObjectsCount));
    }
  }
}
