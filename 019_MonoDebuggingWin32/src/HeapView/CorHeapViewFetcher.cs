/*
 * Walks every object on a process's GC heap and pairs each one with its ICorDebugType and lite
 * metadata type. FetchHeapObjects is an iterator, so nothing touches the process until the caller
 * enumerates it. On that first step it checks that the GC structures are valid, then pulls heap
 * objects in fixed-size batches. Type lookups go through a COR_TYPEID cache that lasts as long as
 * the fetcher, so every fetch made by one CorHeapView shares it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using JetBrains.Util;
using Mono.Debugging.Client.HeapView;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Win32.HeapView {
  internal class CorHeapViewFetcher {
    /// <summary>
    /// Two type ids are equal when both tokens match; the hash multiplies token1's hash by 397 and
    /// XORs it with token2's hash.
    /// </summary>
    private class CorTypeidEqualityComparer : IEqualityComparer<COR_TYPEID> {
      public bool Equals(COR_TYPEID x, COR_TYPEID y) {
        return x.token1 == y.token1
            && x.token2 == y.token2;
      }

      public int GetHashCode(COR_TYPEID obj) {
        return (obj.token1.GetHashCode() * 397) ^ obj.token2.GetHashCode();
      }
    }

    private CorDebuggerSession mySession;
    private uint myDefaultBatchSize;
    /// <summary>
    /// Filled on first lookup and never cleared, so each distinct type id resolves through the
    /// process only once.
    /// </summary>
    private readonly Dictionary<COR_TYPEID, (ICorDebugType, IMetadataTypeLite)> myTypeIdToMetadataCache;

    public CorHeapViewFetcher([NotNull] CorDebuggerSession session, uint defaultBatchSize) {
      mySession = session;
      myDefaultBatchSize = defaultBatchSize;
      myTypeIdToMetadataCache =
          new Dictionary<COR_TYPEID, (ICorDebugType, IMetadataTypeLite)>(new CorTypeidEqualityComparer());
    }

    [NotNull]
    public IEnumerable<HeapObjectEntry> FetchHeapObjects([NotNull] ICorDebugProcess5 process, CancellationToken token) {
      COR_HEAPINFO heapInfo;
      process.GetGCHeapInformation(out heapInfo).AssertSucceeded("GetGCHeapInformation fail");

      // Because this is an iterator body, this exception surfaces on the caller's first MoveNext,
      // not when FetchHeapObjects is called.
      if (!heapInfo.areGCStructuresValid.ToBool()) {
        throw new InconsistentHeapStateException("GC structures of the heap is not valid");
      }

      process.EnumerateHeap(out var heapEnumerator);
      while (true) {
        token.ThrowIfCancellationRequested();
        // Enumeration ends only when Next reports zero fetched objects; the last non-empty batch
        // may hold fewer than the batch size.
        var heapObjects = new COR_HEAPOBJECT[myDefaultBatchSize];
        heapEnumerator.Next(myDefaultBatchSize, heapObjects, out var fetched).AssertSucceeded("Failed to fetch process heap values");
        if (fetched == 0) {
          break;
        }
        // Only the first fetched slots hold objects from this call.
        for (var i = 0; i < fetched; i++) {
          token.ThrowIfCancellationRequested();
          
          var heapObject = heapObjects[i];
          // Objects of a type already seen are resolved from the cache without another
          // GetTypeForTypeID call.
          var typeInfo = GetTypeById(process, heapObject.type);
          yield return new HeapObjectEntry {
            Object = heapObject,
            CorDebugType = typeInfo.Item1,
            MetadataType = typeInfo.Item2,
          };
        }
      }
    }

    private (ICorDebugType, IMetadataTypeLite) GetTypeById([NotNull] ICorDebugProcess5 process, COR_TYPEID typeId) {
      if (myTypeIdToMetadataCache.TryGetValue(typeId, out var result))
        return result;

      process.GetTypeForTypeID(typeId, out var type).AssertSucceeded("GetTypeForTypeID failed");
      result = new ValueTuple<ICorDebugType, IMetadataTypeLite>(type,
        CorMetadataUtil.GetMetadataType(type, mySession).ToLite());
      myTypeIdToMetadataCache[typeId] = result;
      return result;
    }
  }
}
