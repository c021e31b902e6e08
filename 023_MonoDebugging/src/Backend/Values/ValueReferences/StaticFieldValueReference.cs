/*
 * Represents one static field of a reified type. Reads and writes go through the reified type in
 * the context of the originating frame. Reads are memoised in a FetchedCachedValue. SetValue
 * writes the field and then resets that cache, so the next GetValue reads it again. The reified
 * type is the parent, which path rendering turns into "Type.Field".
 */
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Backend.Values.ValueRoles.General;
using Mono.Debugging.Backend.Values.ValueRoles.Simple;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public class StaticFieldValueReference<TValue>
    : IFieldValueReference<TValue>, ICachedValueReference<TValue> where TValue : class
  {
    private readonly ReifiedTypeBase<TValue> myReifiedType;
    private readonly IValueRoleFactory<TValue> myValueRoleFactory;
    private readonly FetchedCachedValue<TValue> myValue;
    public IMetadataFieldLite Field { get; }
    public MetadataLite.API.IMetadataTypeLite DeclaredType => Field.Type;
    public string DefaultName => Field.Name;

    public StaticFieldValueReference(IStackFrame frame, 
                                     ReifiedTypeBase<TValue> reifiedType, 
                                     IMetadataFieldLite field,
                                     IValueRoleFactory<TValue> valueRoleFactory)
    {
      myReifiedType = reifiedType;
      myValueRoleFactory = valueRoleFactory;
      OriginatingFrame = frame;
      Field = field;
      // The cache is bound to this reference and to the factory's IsValid check. GetValue reads
      // through the cache, while GetValueNoCache goes straight to the debuggee.
      myValue =
        ValueReferenceEx.CreateCachedValue<TValue>(this, valueRoleFactory.IsValid);
    }

    public IValueRole GetPrimaryRole(IValueFetchOptions options)
      => myValueRoleFactory.GetPrimaryRole(this, options);

    /// <summary>
    /// Each call reads the field again through the reified type, using the originating frame.
    /// </summary>
    public TValue GetValueNoCache(IValueFetchOptions options)
      => myReifiedType.ReadStaticField(Field, OriginatingFrame, options);

    public TValue GetValue(IValueFetchOptions options)
      => myValue.Get(options);

    /// <summary>
    /// Reported as writeable without consulting the field's metadata.
    /// </summary>
    public bool IsWriteable => true;
    public void ResetCache() => myValue.Reset();

    public void SetValue(TValue value, IValueFetchOptions options)
    {
      myReifiedType.WriteStaticField(Field, value, OriginatingFrame, options);
      // Without this reset, GetValue would keep returning the value cached before the write.
      myValue.Reset();
    }

    public ValueOriginKind OriginKind => ValueOriginKind.Field;
    /// <summary>
    /// The field's metadata flags are combined with PinnableToTop.
    /// </summary>
    public ValueFlags DefaultFlags => Field.GetAllFlags() | ValueFlags.PinnableToTop;
    public IStackFrame OriginatingFrame { get; }
    public IMetadataEntityLite Entity => Field;
    public IDebuggerHierarchyObject Parent => myReifiedType;
  }
}
