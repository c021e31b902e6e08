/*
 * Lets the debugger inspect the managed heap of a process that supports ICorDebugProcess5. Every
 * query first gets a heap snapshot from HeapObjectsStorage. The storage reuses its cached snapshot
 * while the session's timestamped value is still valid; otherwise it refetches through
 * CorHeapViewFetcher and folds each entry into FetchedHeapObjects. The query then obtains the
 * process interface and hands both to CorHeapViewQueries. The IValue variants wrap the resulting
 * references lazily through the value services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client;
using Mono.Debugging.Client.HeapView;
using Mono.Debugging.Client.Values;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.TypeSystem;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.HeapView {
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorHeapView : IHeapView {
    [NotNull] private readonly CorDebuggerSession mySession;
    [NotNull] private readonly IValueServicesFacade<ICorValue> myValueServices;
    private readonly HeapObjectsStorage myHeapObjectsStorage;
    private readonly CorHeapViewFetcher myCorHeapViewFetcher;
    private readonly CorHeapViewQueries myCorHeapViewQueries;

    public CorHeapView([NotNull] CorDebuggerSession session,
                       [NotNull] CorTypeUniverse typeUniverse,
                       [NotNull] IValueServicesFacade<ICorValue> valueServices,
                       [NotNull] CorHeapValueRoleFactory corHeapValueRoleFactory,
                       uint defaultBatchSize = 50_000) {
      mySession = session;
      myValueServices = valueServices;
      // The batch size is the number of COR_HEAPOBJECT entries requested from the heap enumerator
      // per Next call.
      myCorHeapViewFetcher = new CorHeapViewFetcher(session, defaultBatchSize);
      myCorHeapViewQueries = new CorHeapViewQueries(session, typeUniverse, corHeapValueRoleFactory);
      // The storage receives this instance so it can reach the fetcher and the process-interface
      // check when it refetches.
      myHeapObjectsStorage = new HeapObjectsStorage(this, session);
    }

    /// <summary>
    /// Only the interface is checked here; the query members throw InvalidOperationException when
    /// it is missing.
    /// </summary>
    public bool IsSupported => mySession.CorProcess.Is<ICorDebugProcess5>();

    public IValueReference GetAtAddress(ulong address, CancellationToken token) {
      // The snapshot is obtained before the interface check; a refetch performs that check itself,
      // so an unsupported process throws either way.
      var heapObjects = myHeapObjectsStorage.GetOrFetchHeapObjects(token);
      var corDebugProcess5 = GetCorDebugProcess5OrThrow();
      // Yields null when the snapshot has no object at the address or the object cannot be re-read
      // from the process.
      return myCorHeapViewQueries.GetAtAddress(corDebugProcess5, heapObjects, address);
    }

    public IEnumerable<ManagedHeapTypeInfo> GetHeapTypeInformation(CancellationToken token) {
      var fetchedHeapObjects = myHeapObjectsStorage.GetOrFetchHeapObjects(token);
      return myCorHeapViewQueries.CreateHeapTypeInformation(fetchedHeapObjects, token);
    }

    public IEnumerable<IValue> GetValuesForInstancesOf(IMetadataTypeLite metadataTypeLite,
                                                       Paging? paging = null,
                                                       CancellationToken? token = null) {
      // The Select is lazy, so each reference becomes an IValue only as the caller enumerates.
      return GetReferencesForInstancesOf(metadataTypeLite, paging, token).Select(
        x => x.ToCorRef().ToValue(myValueServices));
    }

    public IEnumerable<IValueReference> GetReferencesForInstancesOf(IMetadataTypeLite metadataTypeLite,
                                                                    Paging? paging = null,
                                                                    CancellationToken? token = null) {
      // A null token is replaced by CancellationToken.None inside the storage.
      var fetchedHeapObjects = myHeapObjectsStorage.GetOrFetchHeapObjects(token);
      var corDebugProcess5 = GetCorDebugProcess5OrThrow();
      return myCorHeapViewQueries.GetInstancesOf(corDebugProcess5, fetchedHeapObjects, metadataTypeLite, paging);
    }

    public IEnumerable<IValue> GetValuesForInstancesAndDescendantsOf(IMetadataTypeLite metadataTypeLite,
                                                                     Paging? paging = null,
                                                                     CancellationToken? token = null) {
      return GetReferencesForInstancesAndDescendantsOf(metadataTypeLite, paging, token).Select(
        x => x.ToCorRef().ToValue(myValueServices));
    }

    public IEnumerable<IValueReference> GetReferencesForInstancesAndDescendantsOf(IMetadataTypeLite metadataTypeLite,
                                                                                  Paging? paging = null,
                                                                                  CancellationToken? token = null) {
      var fetchedHeapObjects = myHeapObjectsStorage.GetOrFetchHeapObjects(token);
      var corDebugProcess5 = GetCorDebugProcess5OrThrow();
      return myCorHeapViewQueries.GetInstancesAndDescendantsOf(corDebugProcess5, fetchedHeapObjects,
        metadataTypeLite, paging);
    }

    [NotNull]
    private ICorDebugProcess5 GetCorDebugProcess5OrThrow() {
      var corDebugProcess = mySession.CorProcess;
      // A null CorProcess and a failed interface query both end in the exception below.
      var process = corDebugProcess?.QI<ICorDebugProcess5>();
      if (process == null)
        throw new InvalidOperationException("The current process is not supported heap inspection");
      return process;
    }

    /// <summary>
    /// Holds at most one heap snapshot, shared by all queries of this view.
    /// </summary>
    private class HeapObjectsStorage {
      private CorHeapView myHeapView;
      private CorDebuggerSession mySession;
      private TimestampedValue<FetchedHeapObjects> myHeapObjectsTimestampedValue;

      public HeapObjectsStorage([NotNull] CorHeapView heapView, [NotNull] CorDebuggerSession session) {
        myHeapView = heapView;
        mySession = session;
      }

      [NotNull]
      public FetchedHeapObjects GetOrFetchHeapObjects(CancellationToken? token) {
        // A valid cached snapshot is returned without touching the process.
        if (myHeapObjectsTimestampedValue != null && myHeapObjectsTimestampedValue.IsValid())
          return myHeapObjectsTimestampedValue.Value;
        // The interface is resolved before the value is built, so an unsupported process fails
        // before any enumeration starts.
        var process = myHeapView.GetCorDebugProcess5OrThrow();
        var heapObjectsValue = mySession.CreateTimestampedValue(() => {
          var fetchedHeapObjects = new FetchedHeapObjects();
          // The fetcher is an iterator, so the whole heap walk, including the GC-validity check
          // and cancellation checks, runs inside this loop.
          foreach (var heapEntry in myHeapView.myCorHeapViewFetcher.FetchHeapObjects(process, token ?? CancellationToken.None)) {
            fetchedHeapObjects.Process(heapEntry);
          }

          return fetchedHeapObjects;
        });
        // Value is read before the field is assigned, so if fetching throws (cancellation,
        // inconsistent heap), the previous snapshot stays in place and the next call retries.
        var result = heapObjectsValue.Value;
        myHeapObjectsTimestampedValue = heapObjectsValue;
        return result;
      }
    }
  }
}
