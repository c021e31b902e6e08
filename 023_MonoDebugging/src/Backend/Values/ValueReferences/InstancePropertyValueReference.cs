/*
 * Exposes one instance property of an object reached through another value reference, reading and
 * writing it by calling the property's accessors in the debuggee. GetValueNoCache calls the getter
 * on the object's mutable role, and GetValue serves that result from a cache created over this
 * reference. SetValue calls the setter and then resets the cache. A missing getter and a missing
 * setter fail differently: the first throws InvalidOperationException, the second a read-only
 * value error.
 */
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render.Optimizations;
using Mono.Debugging.Utils;
using System;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public class InstancePropertyValueReference<TValue> : IPropertyValueReference<TValue>, ICachedValueReference<TValue>
    where TValue : class
  {
    private readonly IValueRoleFactory<TValue> myValueRoleFactory;
    private readonly FetchedCachedValue<TValue> myValue;
    public IMetadataPropertyLite Property { get; }

    public IValueReference<TValue> ThisObject { get; }

    public InstancePropertyValueReference(IValueReference<TValue> thisObject, IMetadataPropertyLite property,
      IValueRoleFactory<TValue> valueRoleFactory)
    {
      ThisObject = thisObject;
      myValueRoleFactory = valueRoleFactory;
      Property = property;
      // Cache is built after Property and ThisObject are set, because the fetch depends on both.
      myValue = this.CreateCachedValue(valueRoleFactory.IsValid);
    }

    public IMetadataTypeLite DeclaredType => Property.Type;

    public string DefaultName => Property.Name;

    public TValue GetValueNoCache(IValueFetchOptions options)
    {
      var getter = Property.Getter;
      if (getter == null)
      {
        // Reported as an invalid operation rather than a value error, unlike the missing-setter
        // case below.
        throw new InvalidOperationException($"Property {Property} has no getter");
      }

      return ThisObject.GetExactPrimaryRole<TValue, IMutableToObjectValueRole<TValue>>(options).ToObject()
        .CallInstanceMethod(options, getter);
    }

    public TValue GetValue(IValueFetchOptions options)
    {
      return myValue.Get(options);
    }

    /// <summary>
    /// Matches the setter check in SetValue, so callers can test this before writing.
    /// </summary>
    public bool IsWriteable => Property.Setter != null;

    public void ResetCache() => myValue.Reset();

    public void SetValue(TValue value, IValueFetchOptions options)
    {
      var setter = Property.Setter;
      if (setter == null)
      {
        throw ValueErrors.ReadOnlyReference($"Property {Property} has no setter");
      }

      ThisObject.GetExactPrimaryRole<TValue, IMutableToObjectValueRole<TValue>>(options).ToObject().CallInstanceMethod(
        options, setter, value);
      // Clears the cached getter result so the next read reflects any side effects of the setter.
      ResetCache();
    }

    public ValueOriginKind OriginKind => ValueOriginKind.Property;
    /// <summary>
    /// Adds pinning to the property's flags but not data-breakpoint support, which field references
    /// add.
    /// </summary>
    public ValueFlags DefaultFlags => Property.GetAllFlags() | ValueFlags.PinnableToTop;

    public IStackFrame OriginatingFrame => ThisObject.OriginatingFrame;

    public IValueRole GetPrimaryRole(IValueFetchOptions options) => myValueRoleFactory.GetPrimaryRole(this, options);

    public IMetadataEntityLite Entity => Property;

    public IDebuggerHierarchyObject Parent => ThisObject;

    public override string ToString()
    {
      // Uses the getter's name, so a property with no getter prints an empty PropertyName.
      return base.ToString() + $" PropertyName = {Property.Getter?.Name}, TypeName = {DeclaredType.Name}";
    }
  }
}
