using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Backend.Values.ValueRoles {
  /// <summary>
  /// Supports unmanaged pointers (<e.g>void*</e>, <e.g>ref int</e>)
  /// </summary>
  public interface IUnmanagedPointerValueRole<TValue> : IPointerLikeValueRole<TValue> where TValue : class {
    /// <summary>
    /// Returns a size of an element pointed by the underlying pointer.
    /// <remarks>
    /// Added for void* support
    /// </remarks>
    /// </summary>
    int UnderlyingElementSize { get; }

    /// <summary>
    /// Reads a value of the pointed element based on a byte offset counting from the address it stores.
    /// </summary>
    /// <param name="byteOffset">
    /// Offset in bytes from the address the pointer stores
    /// </param>
    /// <returns>
    /// Value of the pointed element.
    /// </returns>
    TValue ReadValueRelativeToPointer(int byteOffset);

    /// <summary>
    /// Writes a new value to a pointed element using the given pointer value and a byte offset.
    /// </summary>
    /// <param name="byteOffset">
    /// Offset in bytes from the address the pointer stores
    /// </param>
    /// <param name="value">The value to be stored in addressable element.</param>
    void WriteValueRelativeToPointer(int byteOffset, TValue value);
  }
}
