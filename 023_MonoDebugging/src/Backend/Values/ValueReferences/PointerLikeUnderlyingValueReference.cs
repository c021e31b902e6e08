/*
 * Dereferences a pointer-like value, treating the pointed-to value as a value reference of its
 * own. Reads and writes go through the pointer reference's IPointerLikeValueRole UnderlyingValue,
 * with reads cached by a cached value created over this reference and writes resetting that cache.
 * The display name marks the dereference with a prefix that depends on whether the pointer is
 * managed.
 */
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Client.Values.Render.Optimizations;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public class PointerLikeUnderlyingValueReference<TValue> : ICachedValueReference<TValue>
    where TValue : class
  {
    private readonly IValueRoleFactory<TValue> myRoleFactory;
    private readonly IValueReference<TValue> myPointerValueReference;
    private readonly FetchedCachedValue<TValue> myValue;

    /// <summary>
    /// Chooses the name prefix only; reads and writes are the same for both pointer kinds.
    /// </summary>
    public bool IsManagedPointer { get; }

    public PointerLikeUnderlyingValueReference(IValueRoleFactory<TValue> roleFactory,
      IValueReference<TValue> pointerValueReference, IMetadataTypeLite underlyingType, bool isManagedPointer)
    {
      myRoleFactory = roleFactory;
      myPointerValueReference = pointerValueReference;
      IsManagedPointer = isManagedPointer;
      // The pointed-to type is supplied by the caller rather than taken from the pointer
      // reference.
      DeclaredType = underlyingType;
      myValue = this.CreateCachedValue(roleFactory.IsValid);
    }

    public IMetadataTypeLite DeclaredType { get; }

    /// <summary>
    /// For a pointer named p this yields "%p" when managed and "*p" otherwise.
    /// </summary>
    public string DefaultName => IsManagedPointer ? $"%{myPointerValueReference.DefaultName}" : $"*{myPointerValueReference.DefaultName}";

    public TValue GetValueNoCache(IValueFetchOptions options)
    {
      // Each uncached read resolves the pointer's role afresh, so a changed pointer value is
      // followed.
      return myPointerValueReference.GetExactPrimaryRole<TValue, IPointerLikeValueRole<TValue>>(options).UnderlyingValue;
    }

    public TValue GetValue(IValueFetchOptions options)
    {
      return myValue.Get(options);
    }

    public bool IsWriteable => true;

    public void ResetCache() => myValue.Reset();

    public void SetValue(TValue value, IValueFetchOptions options)
    {
      myPointerValueReference.GetExactPrimaryRole<TValue, IPointerLikeValueRole<TValue>>(options).UnderlyingValue = value;
      // Writing through the pointer changes memory the cache mirrors, so it is reset.
      ResetCache();
    }

    public ValueOriginKind OriginKind => ValueOriginKind.DereferencedValue;

    public ValueFlags DefaultFlags => ValueFlags.None;

    public IStackFrame OriginatingFrame => myPointerValueReference.OriginatingFrame;

    public IValueRole GetPrimaryRole(IValueFetchOptions options) => myRoleFactory.GetPrimaryRole(this, options);

    #region implemented abstract members of DebuggerHierarchyObject

    public IDebuggerHierarchyObject Parent => myPointerValueReference;

    #endregion
  }
}
