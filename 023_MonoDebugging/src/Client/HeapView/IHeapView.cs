using System.Collections.Generic;
using System.Threading;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Client.HeapView
{
  /// <summary>
  /// The objects on the debuggee's managed heap, queried by type while the debuggee is stopped.
  /// </summary>
  public interface IHeapView
  {
    /// <summary>False when the runtime can't walk its heap; the queries then throw.</summary>
    bool IsSupported { get; }

    IValueReference GetAtAddress(ulong address, CancellationToken token);

    IEnumerable<ManagedHeapTypeInfo> GetHeapTypeInformation(CancellationToken token);

    IEnumerable<IValue> GetValuesForInstancesOf(IMetadataTypeLite metadataTypeLite, Paging? paging = null, CancellationToken? token = null);

    IEnumerable<IValueReference> GetReferencesForInstancesOf(IMetadataTypeLite metadataTypeLite, Paging? paging = null, CancellationToken? token = null);

    IEnumerable<IValue> GetValuesForInstancesAndDescendantsOf(IMetadataTypeLite metadataTypeLite, Paging? paging = null, CancellationToken? token = null);

    IEnumerable<IValueReference> GetReferencesForInstancesAndDescendantsOf(IMetadataTypeLite metadataTypeLite, Paging? paging = null, CancellationToken? token = null);
  }
}
