/*
 * Represents one instance field of an object found on the heap, located from the parent object's
 * role and the field description returned by the runtime. The constructor computes the field's
 * address, the exact address of its value and the value's actual type once. The name and declared
 * type come from the metadata field, and the parent object's value reference serves as the
 * hierarchy parent.
 */
using System;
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
  internal class CorHeapFieldReference : CorHeapValueReferenceBase, IFieldValueReference<ICorValue>
  {
    [NotNull] private readonly COR_FIELD                  myCorField;
    [NotNull] private readonly IMetadataFieldLite         myMetadataField;
    [NotNull] private readonly CorObjectHeapRole          myParentObject;

    public CorHeapFieldReference(
      [NotNull] COR_FIELD                  corField,
      [NotNull] IMetadataFieldLite         metadataField,
      [NotNull] CorObjectHeapRole          parentObject,
      [NotNull] ICorDebugProcess5          process5,
      [NotNull] CorTypeUniverse            corTypeUniverse,
      [NotNull] CorHeapValueRoleFactory    roleFactory, CorDebuggerSession corDebuggerSession)
      : base(process5, corTypeUniverse, roleFactory, corDebuggerSession)
    {
      myCorField                 = corField;
      myMetadataField            = metadataField;
      myParentObject             = parentObject;
      // Field offsets count from the start of the object's data, so a boxed parent adds its box
      // offset first. For example, a boxed parent at 0x1000 with boxOffset 8 and field offset 4
      // puts the field at 0x100C, while an unboxed parent puts it at 0x1004.
      var address = parentObject.HeapReference.ExactValueAddress + (parentObject.HeapReference.IsBoxed ? parentObject.CorTypeLayout.boxOffset : 0) + corField.offset;
      Address = address;
      var exactValueAddress = HeapViewUtil.GetExactAddress(address, corField.fieldType, Process);
      ExactValueAddress = exactValueAddress;
      // Uses the exact address computed just above, so these steps must stay in this order. A zero
      // exact address later makes the role factory build a null-reference role.
      var (elementCorType, typeId) = HeapViewUtil.TryGetExactObjectInfo(corField.fieldType, corField.id, exactValueAddress, process5);
      CorElementType = elementCorType;
      TypeId         = typeId;
    }


    public override IMetadataTypeLite DeclaredType => myMetadataField.Type;

    public override string DefaultName => myMetadataField.Name;

    public override ValueOriginKind OriginKind => ValueOriginKind.Property;

    public override CorElementType CorElementType { [MustUseReturnValue] get; }

    public override COR_TYPEID TypeId { [MustUseReturnValue] get; }

    public override IDebuggerHierarchyObject Parent => myParentObject.ValueReference;

    public override ulong Address { [MustUseReturnValue] get; }

    public override ulong ExactValueAddress { [MustUseReturnValue] get; }

    /// <summary>
    /// Exposes the same metadata field as Field, seen as a general metadata entity.
    /// </summary>
    public IMetadataEntityLite Entity => Field;

    public IMetadataFieldLite Field => myMetadataField;

    [MustUseReturnValue]
    public override bool IsBoxed => CorMetadataUtil.IsValueTypeLike(CorElementType) && CorMetadataUtil.IsReferenceLike(myCorField.fieldType);

  }
}
