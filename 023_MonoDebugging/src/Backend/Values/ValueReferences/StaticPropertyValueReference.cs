/*
 * Represents one static property of a reified type, with the same shape as the static field
 * reference. Reads and writes go through the reified type and the originating frame. Reads are
 * cached in a FetchedCachedValue. SetValue writes and then clears the cache so the next GetValue
 * reads afresh. Writeability depends on whether the property has a setter. The reified type is the
 * parent, so the path renders as "Type.Property".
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
  public class StaticPropertyValueReference<TValue>
    : IPropertyValueReference<TValue>, ICachedValueReference<TValue> where TValue : class
  {
    private readonly ReifiedTypeBase<TValue> myReifiedType;
    public IMetadataPropertyLite Property { get; }
    private readonly IValueRoleFactory<TValue> myValueRoleFactory;
    private readonly FetchedCachedValue<TValue> myValue;

    public StaticPropertyValueReference(IStackFrame frame,
                                        ReifiedTypeBase<TValue> reifiedType,
                                        IMetadataPropertyLite property,
                                        IValueRoleFactory<TValue> valueRoleFactory)
    {
      myReifiedType = reifiedType;
      myValueRoleFactory = valueRoleFactory;
      Property = property;
      OriginatingFrame = frame;
      // The cache wraps this reference with the factory's IsValid check. GetValueNoCache is the
      // uncached path it sits in front of.
      myValue = ValueReferenceEx.CreateCachedValue<TValue>(this, valueRoleFactory.IsValid); 
    }

    public MetadataLite.API.IMetadataTypeLite DeclaredType => Property.Type;
    public string DefaultName => Property.Name;

    public IValueRole GetPrimaryRole(IValueFetchOptions options)
      => myValueRoleFactory.GetPrimaryRole(this, options);

    /// <summary>
    /// Each call reads the property through ReadStaticProperty, bypassing the cache.
    /// </summary>
    public TValue GetValueNoCache(IValueFetchOptions options)
      => myReifiedType.ReadStaticProperty(Property, OriginatingFrame, options);

    public TValue GetValue(IValueFetchOptions options)
      => myValue.Get(options);

    /// <summary>
    /// A property with only a getter reports false. SetValue does not check this itself, so callers
    /// are expected to consult IsWriteable first.
    /// </summary>
    public bool IsWriteable => Property.Setter != null;
    public void ResetCache() => myValue.Reset();

    public void SetValue(TValue value, IValueFetchOptions options)
    {
      myReifiedType.WriteStaticProperty(Property, value, OriginatingFrame, options);
      // The cache is cleared after the write so a later GetValue does not return the old value.
      ResetCache();
    }

    public ValueOriginKind OriginKind => ValueOriginKind.Property;
    /// <summary>
    /// The property's metadata flags are combined with PinnableToTop.
    /// </summary>
    public ValueFlags DefaultFlags => Property.GetAllFlags() | ValueFlags.PinnableToTop;
    public IStackFrame OriginatingFrame { get; }
    public IMetadataEntityLite Entity => Property;
    public IDebuggerHierarchyObject Parent => myReifiedType;
  }
}
