using System;
using System.Linq;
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
    private interface IPet { }
    private class Animal { }
    private class Dog : Animal, IPet { }
    private class Cat : Animal { }
    private class Puppy : Dog { }

    private static readonly IMetadataAssembly ourAssembly = new MetadataLoader(Array.Empty<VirtualFileSystemPath>())
      .TryLoadFrom(VirtualFileSystemPath.Parse(typeof(HeapViewTests).Assembly.Location, InteractionContext.SolutionContext));

    private static IMetadataTypeLite Lite(Type type) => ourAssembly.GetTypeFromQualifiedName(type.FullName).ToLite();

    private static HeapObjectEntry Entry(ulong address, ulong size, Type type) =>
      new() { Object = new COR_HEAPOBJECT { address = address, size = size }, MetadataType = Lite(type) };

    [Fact]
    public void FetchedObjectsAreFoundByAddressByTypeAndWithTheirTypesDescendants()
    {
      var heap = new FetchedHeapObjects();
      foreach (var entry in new[] { Entry(0x10, 24, typeof(Dog)), Entry(0x20, 32, typeof(Cat)), Entry(0x30, 40, typeof(Puppy)), Entry(0x40, 16, typeof(Dog)) })
        heap.Process(entry);

      Assert.Equal(0x30ul, heap.GetAtAddress(0x30)?.Object.address);
      Assert.Null(heap.GetAtAddress(0x50));
      Assert.Equal(new ulong[] { 0x10, 0x40 }, heap.GetInstancesOf(Lite(typeof(Dog))).Select(e => e.Object.address));
      // A base type's query reaches every derived type's objects once; an interface's, its implementers' and theirs.
      Assert.Equal(new ulong[] { 0x10, 0x20, 0x30, 0x40 }, heap.GetInstancesAndDescendantsOf(Lite(typeof(Animal))).Select(e => e.Object.address).OrderBy(a => a));
      Assert.Equal(new ulong[] { 0x10, 0x30, 0x40 }, heap.GetInstancesAndDescendantsOf(Lite(typeof(IPet))).Select(e => e.Object.address).OrderBy(a => a));
      Assert.Empty(heap.GetInstancesOf(Lite(typeof(Animal))));
      // Interfaces hold no objects of their own; each type's node counts its objects and their sizes.
      var dogs = Assert.Single(heap.GetAllObjects(), n => n.MetadataType.FullName == typeof(Dog).FullName);
      Assert.Equal((2, 40), (dogs.Count, dogs.Size));
      Assert.DoesNotContain(heap.GetAllObjects(), n => n.MetadataType.IsInterface);
    }
  }
}
