/*
 * Represents one element of a managed array found while walking the heap, as a read-only reference
 * whose location is computed from the parent array reference and the array layout supplied by
 * ICorDebugProcess5. The constructor fixes the slot address, the exact address to read and the
 * element's actual type once. The heap role factory later dispatches on those stored values, and
 * Indices turns the flat index back into per-dimension indices for display.
 */
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Win32.TypeSystem;
using Mono.Debugging.Win32.Utils;

namespace Mono.Debugging.Win32.HeapView
{
  internal class CorHeapArrayElementReference : CorHeapValueReferenceBase, IArrayElementValueReference<ICorValue>
  {
    /// <summary>
    /// Flat position of the element in the array, counted from the first element. It is multiplied
    /// by the element size to find the slot and converted to per-dimension indices on demand.
    /// </summary>
    [NotNull] private readonly int myAbsoluteIndex;
    [NotNull] private readonly int[] myDimensions;
    [NotNull] private readonly int[] myBaseIndices;
    [NotNull] private readonly CorReifiedType myArrayElementType;

    [NotNull] private readonly COR_ARRAY_LAYOUT myArrayLayout;

    public CorHeapArrayElementReference(
      [NotNull] int absoluteIndex,
      [NotNull] int[] dimensions,
      [NotNull] int[] baseIndices,
      [NotNull] CorReifiedType arrayElementType,
      [NotNull] COR_ARRAY_LAYOUT arrayLayout,
      [NotNull] ICorDebugProcess5        process5,
      [NotNull] CorTypeUniverse               corTypeUniverse,
      [NotNull] CorHeapValueReferenceBase parent,
      CorDebuggerSession corDebuggerSession)
      : base(process5, corTypeUniverse, parent.RoleFactory, corDebuggerSession)
    {
      myAbsoluteIndex   = absoluteIndex;
      myDimensions      = dimensions;
      myBaseIndices     = baseIndices;
      myArrayElementType = arrayElementType;
      myArrayLayout     = arrayLayout;
      ArrayReference     = parent;
      // The slot address is the array's exact address plus the first element's offset plus the
      // element's distance from it. For example, with firstElementOffset 16, elementSize 4 and
      // absolute index 3, the slot lies 16 + 12 = 28 bytes past the array's exact address.
      var address = parent.ExactValueAddress + (arrayLayout.firstElementOffset + arrayLayout.elementSize * (ulong) absoluteIndex);
      Address = address;
      // The exact address must be known before the next call, which inspects the value stored
      // there. If it comes out as zero, the role factory returns a null-reference role for this
      // element.
      var exactValueAddress = HeapViewUtil.GetExactAddress(address, arrayLayout.componentType, Process);
      ExactValueAddress = exactValueAddress;
      var (elementCorType, typeId) = HeapViewUtil.TryGetExactObjectInfo(arrayLayout.componentType, arrayLayout.componentID, exactValueAddress, process5);
      CorElementType = elementCorType;
      TypeId         = typeId;
    }

    [NotNull]
    public int[] Indices
    {
      // Recomputed on every access from the flat index, the dimensions and the base indices.
      // Nothing is cached.
      [MustUseReturnValue] get => Backend.Values.ValueRoles.ArrayIndexUtil.GetIndicesForAbsoluteIndex(myAbsoluteIndex, myDimensions, myBaseIndices);
    }

    public IValueReference<ICorValue> ArrayReference { [MustUseReturnValue] get; }

    public override IDebuggerHierarchyObject Parent => ArrayReference;

    public override IMetadataTypeLite DeclaredType => myArrayElementType.MetadataType;


    /// <summary>
    /// Renders the per-dimension indices, so indices {1, 2} give "[1, 2]" and a one-dimensional
    /// element at 5 gives "[5]".
    /// </summary>
    public override string DefaultName => "[" + string.Join(", ", Indices) + "]";

    public override ValueOriginKind OriginKind => ValueOriginKind.ArrayElement;

    public override CorElementType CorElementType { [MustUseReturnValue] get; }

    public override COR_TYPEID TypeId { [MustUseReturnValue] get; }

    public override ulong Address { [MustUseReturnValue] get; }

    public override ulong ExactValueAddress { [MustUseReturnValue] get; }

    /// <summary>
    /// True when the element's actual type counts as value-type-like while the array's declared
    /// component type counts as reference-like, as for a value stored in an array of references.
    /// </summary>
    [MustUseReturnValue]
    public override bool IsBoxed => CorMetadataUtil.IsValueTypeLike(CorElementType) && CorMetadataUtil.IsReferenceLike(myArrayLayout.componentType);
  }
}
