/*
 * Reads and writes one instance field of an object reached through another value reference. Each
 * access resolves ThisObject to a mutable object role and narrows it to the field's declaring type
 * before touching the field, so fields declared on base types resolve against the right part of
 * the hierarchy. GetValue is served from a cache created over this reference; SetValue writes
 * through and resets that cache. The class is open for PrimaryCtorFieldValueReference, which
 * overrides naming, origin kind and flags.
 */
using System;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Client.Values.Render.Optimizations;
using Mono.Debugging.Evaluation;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public class InstanceFieldValueReference<TValue> : IFieldValueReference<TValue>, ICachedValueReference<TValue>
    where TValue : class
  {
    private readonly IValueRoleFactory<TValue> myRoleFactory;
    /// <summary>
    /// Cached result of GetValueNoCache, reset after every write.
    /// </summary>
    private readonly FetchedCachedValue<TValue> myValue;

    public IMetadataFieldLite Field { get; }

    public IValueReference<TValue> ThisObject { get; }

    public InstanceFieldValueReference(IValueRoleFactory<TValue> roleFactory, IValueReference<TValue> thisObject,
      IMetadataFieldLite metadataField)
    {
      myRoleFactory = roleFactory;
      ThisObject = thisObject;
      Field = metadataField;
      myValue = this.CreateCachedValue(roleFactory.IsValid);
    }

    public IMetadataTypeLite DeclaredType => Field.Type;

    public virtual string DefaultName => Field.Name;

    public TValue GetValueNoCache(IValueFetchOptions options)
    {
      var thisObject = ThisObject.GetExactPrimaryRole<TValue, IMutableToObjectValueRole<TValue>>(options).ToObject()
        .FindRoleByHierarchy(Field.DeclaringType);
      return thisObject.GetFieldValue(Field);
    }

    public TValue GetValue(IValueFetchOptions options)
    {
      return myValue.Get(options);
    }

    /// <summary>
    /// Always writable here; read-only fields are not excluded by this reference.
    /// </summary>
    public bool IsWriteable => true;

    public void ResetCache() => myValue.Reset();

    public void SetValue(TValue value, IValueFetchOptions options)
    {
      var thisObject = ThisObject.GetExactPrimaryRole<TValue, IMutableToObjectValueRole<TValue>>(options).ToObject()
        .FindRoleByHierarchy(Field.DeclaringType);
      thisObject.SetFieldValue(Field, value);
      // Reset after the write so a later read fetches the stored value instead of the stale cached
      // one.
      ResetCache();
    }

    public virtual ValueOriginKind OriginKind => ValueOriginKind.Field;
    /// <summary>
    /// Starts from the field's own flags and adds pinning and data-breakpoint support.
    /// </summary>
    public virtual ValueFlags DefaultFlags => Field.GetAllFlags() | ValueFlags.PinnableToTop | ValueFlags.DataBreakpointValue;

    public IStackFrame? OriginatingFrame => ThisObject.OriginatingFrame;

    public IValueRole GetPrimaryRole(IValueFetchOptions options) => myRoleFactory.GetPrimaryRole(this, options);

    public IMetadataEntityLite? Entity => Field;

    public IDebuggerHierarchyObject? Parent => ThisObject;

    /// <summary>
    /// The new reference shares the role factory, owner object and field, but starts with its own
    /// empty cache.
    /// </summary>
    public PrimaryCtorFieldValueReference<TValue> CreatePrimaryCtorValueReference()
    {
      return new PrimaryCtorFieldValueReference<TValue>(myRoleFactory, ThisObject, Field);
    }
  }
}
