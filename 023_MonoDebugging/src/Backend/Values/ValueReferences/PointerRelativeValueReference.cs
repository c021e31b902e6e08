/*
 * Reads and writes a value at a fixed byte offset from an unmanaged pointer, such as an element
 * reached through pointer arithmetic. Both directions resolve the base pointer reference to an
 * IUnmanagedPointerValueRole and pass it the stored offset; reads are served from a cached value
 * created over this reference, and writes reset it. The name and value type are supplied by the
 * caller rather than derived from the pointer.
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
  public class PointerRelativeValueReference<TValue> : ICachedValueReference<TValue>
    where TValue : class
  {
    private readonly IValueRoleFactory<TValue> myValueRoleFactory;
    private readonly IValueReference<TValue> myBasePointerReference;
    /// <summary>
    /// Byte offset added to the pointer on every read and write; it never changes after
    /// construction.
    /// </summary>
    private readonly int myByteOffset;
    private readonly FetchedCachedValue<TValue> myValue;

    public PointerRelativeValueReference(IValueRoleFactory<TValue> valueRoleFactory,
      IValueReference<TValue> basePointerReference, IMetadataTypeLite underlyingType, int byteOffset, string name)
    {
      myValueRoleFactory = valueRoleFactory;
      myBasePointerReference = basePointerReference;
      DeclaredType = underlyingType;
      myByteOffset = byteOffset;
      // Caller-chosen display name, since an offset from a raw pointer has no name of its own.
      DefaultName = name;
      myValue = this.CreateCachedValue(valueRoleFactory.IsValid);
    }

    public IMetadataTypeLite DeclaredType { get; }

    public string DefaultName { get; }

    public TValue GetValueNoCache(IValueFetchOptions options)
    {
      // The pointer is resolved again on each uncached read, so a moved base pointer shifts the
      // location read.
      return myBasePointerReference.GetExactPrimaryRole<TValue, IUnmanagedPointerValueRole<TValue>>(options)
        .ReadValueRelativeToPointer(myByteOffset);
    }

    public TValue GetValue(IValueFetchOptions options)
    {
      return myValue.Get(options);
    }

    public bool IsWriteable => true;

    public void ResetCache() => myValue.Reset();

    public void SetValue(TValue value, IValueFetchOptions options)
    {
      myBasePointerReference.GetExactPrimaryRole<TValue, IUnmanagedPointerValueRole<TValue>>(options)
        .WriteValueRelativeToPointer(myByteOffset, value);
      // Reset so the next read returns the newly written memory rather than the cached old value.
      ResetCache();
    }

    /// <summary>
    /// Reported as an array element, as with indexed access through a pointer.
    /// </summary>
    public ValueOriginKind OriginKind => ValueOriginKind.ArrayElement;

    public ValueFlags DefaultFlags => ValueFlags.None;

    public IStackFrame OriginatingFrame => myBasePointerReference.OriginatingFrame;

    public IValueRole GetPrimaryRole(IValueFetchOptions options) => myValueRoleFactory.GetPrimaryRole(this, options);

    #region implemented abstract members of DebuggerHierarchyObject

    public IDebuggerHierarchyObject Parent => myBasePointerReference;

    #endregion
  }
}
