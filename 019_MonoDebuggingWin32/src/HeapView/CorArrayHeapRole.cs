/*
 * The constructor resolves the element type from the layout's component id and reads the element
 * count once, so Dimensions stays fixed for the role's lifetime. Each element reference carries
 * the layout, the element type and the heap reference, so elements are located by index from the
 * raw layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Debugger.CorApi.SharpGenUtil;
using JetBrains.UI.Interop;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Win32.TypeSystem;

namespace Mono.Debugging.Win32.HeapView
{
  /// <summary>
  /// Array view built from the raw heap layout: the element count is read at the layout's count
  /// offset and elements are located by index; elements cannot be read as live values or written.
  /// </summary>
  public class CorArrayHeapRole : CorHeapRoleBase, IArrayValueRole<ICorValue>
  {
    private readonly COR_ARRAY_LAYOUT myArrayLayout;
    [NotNull] private readonly CorReifiedType myElementType;

    public CorArrayHeapRole(COR_ARRAY_LAYOUT arrayLayout, [NotNull] CorReifiedType reifiedType,
      [NotNull] CorHeapValueReferenceBase valueReference, [NotNull] ICorDebugProcess5 corDebugProcess,
      [NotNull] IValueFetchOptions creationOptions) : base(reifiedType, valueReference, corDebugProcess, creationOptions)
    {
      myArrayLayout = arrayLayout;
      // Throws when the runtime cannot map the component id to a type.
      HResultsEx.AssertSucceeded(corDebugProcess.GetTypeForTypeID(arrayLayout.componentID, out var elementType), "GetTypeForTypeID");
      myElementType = valueReference.TypeUniverse.GetReifiedType(elementType);
      // The array is treated as one-dimensional and zero-based, with the count read once here.
      Dimensions = new[] { ReadCount() };
    }

    public int Rank => 1;
    public int[] Dimensions { get; }
    public int[] BaseIndices => new[] { 0 };
    public IMetadataTypeLite ElementType => myElementType.MetadataType;

    public IArrayElementValueReference<ICorValue> GetElementReference(int absoluteIndex)
    {
      // With a count of 3, indices 0 to 2 are accepted and 3 or -1 throws.
      if (absoluteIndex < 0 || absoluteIndex >= Dimensions[0])
        throw new ArgumentOutOfRangeException(nameof(absoluteIndex));
      return new CorHeapArrayElementReference(absoluteIndex, Dimensions, BaseIndices, myElementType, myArrayLayout,
        CorDebugProcess, HeapReference.TypeUniverse, HeapReference, HeapReference.DebuggerSession);
    }

    /// <summary>
    /// Since the rank is 1, only the first index is used.
    /// </summary>
    public IArrayElementValueReference<ICorValue> GetElementReference(params int[] indices) => GetElementReference(indices[0]);

    /// <summary>
    /// The value is read through the element reference with the options the role was created with.
    /// </summary>
    public ICorValue GetElement(params int[] indices) => GetElementReference(indices).GetValue(CreationOptions);

    public void SetElement(ICorValue newElementValue, params int[] indices) =>
      throw new NotSupportedException("Heap values are read-only");

    /// <summary>
    /// Lazy: each child reference is built only as the sequence is enumerated.
    /// </summary>
    public IEnumerable<IValueReference<ICorValue>> GetChildReferences() =>
      Enumerable.Range(0, Dimensions[0]).Select(index => (IValueReference<ICorValue>) GetElementReference(index));

    private int ReadCount()
    {
      // Four bytes are read at the object's exact address plus the layout's count offset, e.g.
      // address 0x1000 and offset 8 read 0x1008 to 0x100B, and decoded as a 32-bit int.
      var buffer = new byte[sizeof(int)];
      HResultsEx.AssertSucceeded(CorDebugProcess.QIStrong<ICorDebugProcess>().ReadMemory(
        HeapReference.ExactValueAddress + myArrayLayout.countOffset, (uint) buffer.Length, buffer, out _), "ReadMemory");
      return BitConverter.ToInt32(buffer, 0);
    }
  }
}
