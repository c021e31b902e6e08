/*
 * Checks the heap view in two parts. FetchedHeapObjects indexes entries by address, by exact type
 * and by type hierarchy, keeping counts and sizes per type. CorHeapViewFetcher walks a faked
 * runtime heap into those entries. The nested types of this test assembly, read back through
 * MetadataLoader, provide real metadata for the hierarchy, so no debuggee is needed. The fakes
 * implement only the heap members the fetcher is expected to call; the rest throw
 * NotSupportedException.
 */
using System;
using System.Linq;
using System.Threading;
using Debugger.Common.MetadataAndPdb;
using JetBrains.Lifetimes;
using Mono.Debugging.Tools;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.Win32.HeapView;

namespace Mono.Debugging.Win32.Tests
{
  public class HeapViewTests
  {
    /// <summary>
    /// Animal is the base of Dog and Cat, Puppy derives from Dog, and only Dog, and through it
    /// Puppy, implements IPet; every expected address set below follows from this shape.
    /// </summary>
    private interface IPet { }
    private class Animal { }
    private class Dog : Animal, IPet { }
    private class Cat : Animal { }
    private class Puppy : Dog { }

    /// <summary>
    /// Loads this test assembly's own file, so every nested type above has metadata under its full
    /// name.
    /// </summary>
    private static readonly IMetadataAssembly ourAssembly = new MetadataLoader(Array.Empty<VirtualFileSystemPath>())
      .TryLoadFrom(VirtualFileSystemPath.Parse(typeof(HeapViewTests).Assembly.Location, InteractionContext.SolutionContext));

    /// <summary>
    /// Maps a reflection type to its lite metadata type by looking up its full name in the loaded
    /// assembly.
    /// </summary>
    private static IMetadataTypeLite Lite(Type type) => ourAssembly.GetTypeFromQualifiedName(type.FullName).ToLite();

    /// <summary>
    /// Builds an entry shaped like a fetched one: a heap object with address and size, paired with
    /// its metadata type.
    /// </summary>
    private static HeapObjectEntry Entry(ulong address, ulong size, Type type) =>
      new() { Object = new COR_HEAPOBJECT { address = address, size = size }, MetadataType = Lite(type) };

    [Fact]
    public void FetchedObjectsAreFoundByAddressByTypeAndWithTheirTypesDescendants()
    {
      var heap = new FetchedHeapObjects();
      // Four objects: two Dogs of 24 and 16 bytes, a Cat and a Puppy, processed one at a time.
      foreach (var entry in new[] { Entry(0x10, 24, typeof(Dog)), Entry(0x20, 32, typeof(Cat)), Entry(0x30, 40, typeof(Puppy)), Entry(0x40, 16, typeof(Dog)) })
        heap.Process(entry);

      // Lookup by address is exact: 0x30 finds the Puppy, and 0x50, which no entry has, gives
      // null.
      Assert.Equal(0x30ul, heap.GetAtAddress(0x30)?.Object.address);
      Assert.Null(heap.GetAtAddress(0x50));
      // GetInstancesOf matches the exact type only, so the Puppy at 0x30 is not among the Dogs,
      // and Animal, with no direct instances, yields none.
      Assert.Equal(new ulong[] { 0x10, 0x40 }, heap.GetInstancesOf(Lite(typeof(Dog))).Select(e => e.Object.address));
      // A base type's query reaches every derived type's objects once; an interface's, its implementers' and theirs.
      Assert.Equal(new ulong[] { 0x10, 0x20, 0x30, 0x40 }, heap.GetInstancesAndDescendantsOf(Lite(typeof(Animal))).Select(e => e.Object.address).OrderBy(a => a));
      Assert.Equal(new ulong[] { 0x10, 0x30, 0x40 }, heap.GetInstancesAndDescendantsOf(Lite(typeof(IPet))).Select(e => e.Object.address).OrderBy(a => a));
      Assert.Empty(heap.GetInstancesOf(Lite(typeof(Animal))));
      // Interfaces hold no objects of their own; each type's node counts its objects and their sizes.
      var dogs = Assert.Single(heap.GetAllObjects(), n => n.MetadataType.FullName == typeof(Dog).FullName);
      // Two Dogs of 24 and 16 bytes give Count 2 and Size 40.
      Assert.Equal((2, 40), (dogs.Count, dogs.Size));
      Assert.DoesNotContain(heap.GetAllObjects(), n => n.MetadataType.IsInterface);
    }

    /// <summary>The debuggee's heap as the runtime walks it: objects by type id, each id one runtime type.</summary>
    private sealed class Heap(bool valid, COR_HEAPOBJECT[] objects, params ICorDebugType[] types) : ICorDebugProcess5, ICorDebugHeapEnum
    {
      /// <summary>
      /// Index of the next object to hand out; it is never reset, so one Heap can be walked only
      /// once.
      /// </summary>
      private int myNext;
      /// <summary>
      /// Counts GetTypeForTypeID calls, so the test can tell whether each type id is resolved once.
      /// </summary>
      public int TypeLookups;
      /// <summary>
      /// areGCStructuresValid is 0 for an invalid heap, the case the fetcher must refuse.
      /// </summary>
      public int GetGCHeapInformation(out COR_HEAPINFO heapInfo) { heapInfo = new COR_HEAPINFO { areGCStructuresValid = valid ? 1 : 0 }; return 0; }
      public int EnumerateHeap(out ICorDebugHeapEnum heapEnum) { heapEnum = this; return 0; }
      /// <summary>
      /// A type id's token1 is used directly as an index into types.
      /// </summary>
      public int GetTypeForTypeID(COR_TYPEID typeId, out ICorDebugType type) { TypeLookups++; type = types[typeId.token1]; return 0; }
      public int GetTypeID(ulong obj, out COR_TYPEID id) => throw new NotSupportedException();
      public int GetObject(ulong address, out ICorDebugObjectValue value) => throw new NotSupportedException();
      public int GetTypeLayout(COR_TYPEID id, out COR_TYPE_LAYOUT layout) => throw new NotSupportedException();
      public int GetArrayLayout(COR_TYPEID id, out COR_ARRAY_LAYOUT layout) => throw new NotSupportedException();
      public int GetTypeFields(COR_TYPEID id, uint celt, COR_FIELD[] fields, out uint fetched) => throw new NotSupportedException();
      public int Next(uint count, COR_HEAPOBJECT[] values, out uint fetched)
      {
        // Hands out at most count objects starting at myNext; with three objects and requests of
        // 2, calls return 2, then 1, then 0 once all are given.
        fetched = (uint) Math.Min(count, objects.Length - myNext);
        Array.Copy(objects, myNext, values, 0, fetched);
        myNext += (int) fetched;
        return 0;
      }
    }

    /// <summary>A runtime type: a class of this test's module by its token, or an array of another type.</summary>
    private sealed record RuntimeType(CorElementType Kind, Type Class, ICorDebugType Element = null) : ICorDebugType, ICorDebugClass
    {
      public int GetType(out CorElementType type) { type = Kind; return 0; }
      /// <summary>
      /// The array record has no Class, so GetClass fails with -1; its element is reachable through
      /// GetFirstTypeParameter, and its expected name is the element's name followed by [].
      /// </summary>
      public int GetClass(out ICorDebugClass corClass) { corClass = Class == null ? null : this; return Class == null ? -1 : 0; }
      public int GetFirstTypeParameter(out ICorDebugType type) { type = Element; return 0; }
      public int EnumerateTypeParameters(out ICorDebugTypeEnum types) { types = null; return -1; }
      public int GetRank(out uint rank) { rank = 1; return 0; }
      public int GetModule(out ICorDebugModule module) { module = null; return 0; }
      /// <summary>
      /// The reflection metadata token of the class matches its token in ourAssembly, since both
      /// come from the same file.
      /// </summary>
      public int GetToken(out uint token) { token = (uint) Class.MetadataToken; return 0; }
      public int GetBase(out ICorDebugType type) { type = null; return -1; }
      public int GetStaticFieldValue(uint fieldDef, ICorDebugFrame frame, out ICorDebugValue value) { value = null; return -1; }
    }

    private sealed class OwnModule : IMetadataStorage<ICorDebugModule>
    {
      public MetadataLoader MetadataLoader => null;
      /// <summary>
      /// Every module answers with this test assembly's metadata, so RuntimeType tokens resolve
      /// against it.
      /// </summary>
      public DebuggerModuleMetadata GetModuleMetadata(ICorDebugModule module) => new(ourAssembly, null, true, ourAssembly.Location, null);
      public void ClearMetadataForModule(ICorDebugModule module) { }
    }

    /// <summary>
    /// Sets only the address and the type id's token1; the size stays 0.
    /// </summary>
    private static COR_HEAPOBJECT Object(ulong address, ulong typeId) => new() { address = address, type = new COR_TYPEID { token1 = typeId } };

    [Fact]
    public void TheHeapIsWalkedInBatchesWithEachTypeIdResolvedOnceToItsMetadataType()
    {
      var session = new GenericCoreClrDebuggerSession(Lifetime.Eternal, JetBrains.Util.Logging.Logger.GetLogger<HeapViewTests>(),
        new Mono.Debugging.Client.DebuggerOptions.DebuggerSessionOptions(), null, null, null, new RazorPathResolution.RazorFilePathResolverManager(), null) { MetadataStorage = new OwnModule() };
      var dog = new RuntimeType(CorElementType.ELEMENT_TYPE_CLASS, typeof(Dog));
      // Type id 0 is Dog and id 1 is an array of Dog; the objects at 0x10 and 0x30 share id 0.
      var heap = new Heap(true, new[] { Object(0x10, 0), Object(0x20, 1), Object(0x30, 0) }, dog, new RuntimeType(CorElementType.ELEMENT_TYPE_SZARRAY, null, dog));

      // ToList collects every entry the fetcher yields for the three objects.
      var entries = new CorHeapViewFetcher(session, 2).FetchHeapObjects(heap, CancellationToken.None).ToList();

      Assert.Equal(new ulong[] { 0x10, 0x20, 0x30 }, entries.Select(e => e.Object.address));
      Assert.Equal(new[] { typeof(Dog).FullName, typeof(Dog).FullName + "[]", typeof(Dog).FullName }, entries.Select(e => e.MetadataType.FullName));
      // Three objects but only two type ids make two lookups: the second Dog at 0x30 reuses the
      // resolution of id 0.
      Assert.Equal(2, heap.TypeLookups);
      // A heap caught in the middle of a collection is not walked.
      Assert.Throws<Mono.Debugging.Client.HeapView.InconsistentHeapStateException>(() =>
        new CorHeapViewFetcher(session, 2).FetchHeapObjects(new Heap(false, Array.Empty<COR_HEAPOBJECT>()), CancellationToken.None).ToList());
    }
  }
}
