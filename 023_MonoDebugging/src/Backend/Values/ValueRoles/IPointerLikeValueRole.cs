using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueRoles {
  /// <summary>
  /// Shared base interface pointer like short cuts, like pointers itself (<e.g. <code>object*</code></e>),
  /// IntPtrs and ref variables.
  /// </summary>
  public interface IPointerLikeValueRole<TValue> : IValueRole<TValue> where TValue : class {
    
    /// <summary>
    /// Indicates if underlying value is managed value (<e.g. <code>ref int</code></e>), <e.g. points to GC Heap object or on the stack. If false
    /// is returned - it must be an unmanaged value (<e.g. <code>int* </code></e>), points outside of GC Heap.
    /// </summary>
    bool IsManagedPointer { get; }
    
    /// <summary>
    /// Underlying value.
    /// Note: it might not set for some inspectors that don't have write access to the underlying value (Mdb for now)  
    /// </summary>
    TValue UnderlyingValue { get; set; }
    
    /// <summary>
    /// Whether UnderlyingValue may be written; some inspectors offer no write access.
    /// </summary>
    bool CanWrite { get; }

    /// <summary>
    /// Address in remote process GC Heap, where the underlying value resides.
    /// </summary>
    /// <remarks>
    /// If process can has more that one GC Heap - than this address must belong to some GC Heap
    /// </remarks>
    ulong Address { get; }
    
    /// <summary>
    /// Type of the value that the pointer refers to.
    /// </summary>
    IMetadataTypeLite UnderlyingType { get; }
    /// <summary>
    /// Reference to the pointed value, used to read or write it through the reference interface.
    /// </summary>
    PointerLikeUnderlyingValueReference<TValue> UnderlyingValueReference { get; }
  }
}
