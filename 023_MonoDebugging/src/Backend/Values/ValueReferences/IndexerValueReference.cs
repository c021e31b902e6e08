/*
 * Represents one indexer access on a parent object with fixed index values, read and written by
 * calling the indexer's getter and setter in the debuggee. GetValue is served from a cached value
 * built over this reference and the role factory's IsValid check, while GetValueNoCache performs
 * the actual call. SetValue invokes the setter and then resets the cache so the next read calls
 * the getter again. The parent must resolve to a mutable object role on each access.
 */
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.MetadataLite.API;
using JetBrains.Util;
using System;
using System.Linq;
using Mono.Debugging.Client.Values.Render.Optimizations;
using Mono.Debugging.Utils;
using JetBrains.Annotations;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public class IndexerValueReference<TValue> : ICachedValueReference<TValue> where TValue : class
  {
    private readonly IValueReference<TValue> myParent;
    private readonly IMetadataPropertyLite myIndexer;
    private readonly IValueRoleFactory<TValue> myRoleFactory;
    /// <summary>
    /// Index arguments passed in order on every getter and setter call.
    /// </summary>
    private readonly TValue[] myIndices;
    private readonly FetchedCachedValue<TValue> myValue;
    [CanBeNull] private readonly IMetadataMethodLite mySetter;
    [CanBeNull] private readonly IMetadataMethodLite myGetter;

    public IMetadataTypeLite DeclaredType => myIndexer.Type;

    public string DefaultName => myIndexer.Name;

    /// <summary>
    /// Writable only when the indexer declares a setter, matching the check in SetValue.
    /// </summary>
    public bool IsWriteable => mySetter != null;

    public ValueFlags DefaultFlags => ValueFlags.None;

    public ValueOriginKind OriginKind => ValueOriginKind.Property;

    public IStackFrame OriginatingFrame => myParent.OriginatingFrame;

    public IndexerValueReference(IValueReference<TValue> parent, IMetadataPropertyLite indexer,
      IValueRoleFactory<TValue> roleFactory, TValue[] indices)
    {
      myParent = parent;
      myIndexer = indexer;
      myGetter = myIndexer.Getter;
      mySetter = myIndexer.Setter;
      myRoleFactory = roleFactory;
      myIndices = indices;
      // Cache is created last, once every field the fetch needs has been assigned.
      myValue = this.CreateCachedValue(roleFactory.IsValid);
    }

    public IValueRole GetPrimaryRole(IValueFetchOptions options) => myRoleFactory.GetPrimaryRole(this, options);

    public TValue GetValue(IValueFetchOptions options)
    {
      return myValue.Get(options);
    }

    public void SetValue(TValue value, IValueFetchOptions options)
    {
      var setter = mySetter ?? throw ValueErrors.ValueError("The indexer has no setter");
      var thisValue = myParent.GetExactPrimaryRole<TValue, IMutableToObjectValueRole<TValue>>(options);
      // Setter arguments follow the indexer convention of indices first and the new value last, so
      // for indices [i, j] the call receives (i, j, value).
      thisValue.ToObject().CallInstanceMethod(options, setter,
        myIndices.Concat(value).ToArray());
      // Dropping the cached result forces the next GetValue to call the getter again.
      ResetCache();
    }

    public TValue GetValueNoCache(IValueFetchOptions options)
    {
      // A missing getter surfaces as a value error only when a read actually happens.
      var getter = myGetter ?? throw ValueErrors.ValueError("The indexer has no getter");
      var thisValue = myParent.GetExactPrimaryRole<TValue, IMutableToObjectValueRole<TValue>>(options);
      return thisValue.ToObject().CallInstanceMethod(options, getter, myIndices.ToArray());
    }

    public void ResetCache() => myValue.Reset();

    #region implemented abstract members of DebuggerHierarchyObject

    public IDebuggerHierarchyObject? Parent => myParent;

    #endregion
  }
}
