/*
 * Represents a top-level object found on the heap by its runtime heap record, with no hierarchy
 * parent of its own. Array-element and field references are located relative to its address. Its
 * address and type id come directly from the heap record, and its element kind is read once from
 * the runtime type layout in the constructor.
 */
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Win32.TypeSystem;

namespace Mono.Debugging.Win32.HeapView
{
  public class CorHeapValueReference : CorHeapValueReferenceBase
  {
    public COR_HEAPOBJECT HeapObject { get; }

    public CorHeapValueReference(
      COR_HEAPOBJECT heapObject,
      ICorDebugType corDebugType,
      IMetadataTypeLite metadataType,
      ICorDebugProcess5 process5, 
      CorTypeUniverse corTypeUniverse, 
      CorHeapValueRoleFactory roleFactory,
      CorDebuggerSession corDebuggerSession)
      : base(process5, corTypeUniverse, roleFactory, corDebuggerSession)
    {
      HeapObject   = heapObject;
      DeclaredType = metadataType;
      CorDebugType = corDebugType;
      CorElementType = process5.GetTypeLayout(heapObject.type).type;
    }

    public override IMetadataTypeLite DeclaredType { get; }

    public override string DefaultName => $"@0x{Address:X}";

    public override ValueOriginKind OriginKind => ValueOriginKind.Object;

    /// <summary>
    /// Overrides the base lookup by type id with the type supplied at construction, so no process
    /// call is made on access.
    /// </summary>
    public override ICorDebugType CorDebugType { get; }

    public override CorElementType CorElementType { get; }

    /// <summary>
    /// ExactValueAddress is not overridden, so for a top-level object it equals this address.
    /// </summary>
    public override ulong Address => HeapObject.address;

    public override IDebuggerHierarchyObject Parent => null;

    /// <summary>
    /// A value-type-like object sitting directly on the heap is treated as boxed.
    /// </summary>
    public override bool IsBoxed => CorMetadataUtil.IsValueTypeLike(CorElementType);

    public override COR_TYPEID TypeId => HeapObject.type;
  }
}
