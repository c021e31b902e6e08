/*
 * Wraps another value reference and passes every value operation straight through to it, adding
 * only an owner type for a member that a derived type hides. Reads, writes, flags, role lookup and
 * parent all come from OriginReference, so its cache and errors apply unchanged.
 */
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Client.Values.Render.Optimizations;
using Mono.Debugging.MetadataLite.API;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  internal class HiddenBaseMemberReferenceDecorator<TValue> : IValueReference<TValue>, IDebuggerHierarchyObject,
    IMetadataEntityValueReference
  {
    public HiddenBaseMemberReferenceDecorator(IValueReference<TValue> originReference,
      IMetadataTypeLite ownerType)
    {
      // The wrapped reference does all the real work; the decorator adds no state of its own
      // besides OwnerType.
      OriginReference = originReference;
      OwnerType = ownerType;
    }

    public IValueReference<TValue> OriginReference { get; }
    /// <summary>
    /// Kept alongside the wrapped reference; no forwarded member reads it here.
    /// </summary>
    public IMetadataTypeLite OwnerType { get; }

    #region implemented abstract members of ValueReference

    public IMetadataTypeLite DeclaredType => OriginReference.DeclaredType;

    public string DefaultName => OriginReference.DefaultName;

    public TValue GetValue(IValueFetchOptions options) => OriginReference.GetValue(options);
    public bool IsWriteable => OriginReference.IsWriteable;

    public void SetValue(TValue value, IValueFetchOptions options) => OriginReference.SetValue(value, options);

    public ValueOriginKind OriginKind => OriginReference.OriginKind;

    public ValueFlags DefaultFlags => OriginReference.DefaultFlags;

    public IStackFrame OriginatingFrame => OriginReference.OriginatingFrame;

    public IValueRole GetPrimaryRole(IValueFetchOptions options) => OriginReference.GetPrimaryRole(options);

    #endregion

    /// <summary>
    /// Null when the wrapped reference carries no metadata entity, rather than throwing.
    /// </summary>
    public IMetadataEntityLite? Entity => (OriginReference as IMetadataEntityValueReference)?.Entity;

    /// <summary>
    /// The wrapped reference's parent, so this node hangs off the object that owns the member.
    /// </summary>
    public IDebuggerHierarchyObject Parent => OriginReference.Parent;
  }
}
