/*
 * Represents the result of calling one instance method on an object with argument references, as a
 * read-only value. GetValueNoCache evaluates each argument reference in order, resolves the target
 * to an object role and performs the call; GetValue serves that result from a cache created over
 * this reference. The cache only clears through ResetCache, since there is no write path to
 * trigger it.
 */
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using System.Linq;
using Mono.Debugging.Client.Values.Render.Optimizations;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  public class InstanceMethodInvocationResultReference<TValue> : ICachedValueReference<TValue>
    where TValue : class
  {
    private readonly IValueRoleFactory<TValue> myRoleFactory;
    private readonly IValueReference<TValue> myThisObjectReference;
    private readonly IMetadataMethodLite myMethodLite;
    /// <summary>
    /// Stored as references, not values, so each uncached fetch reads the arguments' current
    /// values.
    /// </summary>
    private readonly IValueReference<TValue>[] myArguments;
    private readonly FetchedCachedValue<TValue> myValue;

    public InstanceMethodInvocationResultReference(IValueRoleFactory<TValue> roleFactory,
      IValueReference<TValue> thisObjectReference, IMetadataMethodLite methodLite,
      params IValueReference<TValue>[] arguments)
    {
      myRoleFactory = roleFactory;
      myThisObjectReference = thisObjectReference;
      myMethodLite = methodLite;
      myArguments = arguments;
      myValue = this.CreateCachedValue(roleFactory.IsValid);
    }

    public IMetadataTypeLite DeclaredType => myMethodLite.ReturnType;

    public string DefaultName => myMethodLite.Name;

    public TValue GetValueNoCache(IValueFetchOptions options)
    {
      // Arguments are fetched before the target object, through their own GetValue and thus their
      // own caches.
      var args = myArguments.Select(reference => reference.GetValue(options)).ToArray();
      // A plain object role is enough here because the call only reads; field and property
      // references ask for a mutable one.
      var thisObject = myThisObjectReference.GetExactPrimaryRole<TValue, IObjectValueRole<TValue>>(options);
      return thisObject.CallInstanceMethod(options, myMethodLite, args);
    }

    public TValue GetValue(IValueFetchOptions options)
    {
      return myValue.Get(options);
    }

    public bool IsWriteable => false;

    public void ResetCache() => myValue.Reset();

    public void SetValue(TValue value, IValueFetchOptions options)
    {
      // Always throws, matching IsWriteable being false.
      throw ValueErrors.ReadOnlyReference("The value is read-only");
    }

    public ValueOriginKind OriginKind => ValueOriginKind.MethodInvocation;

    public ValueFlags DefaultFlags => ValueFlags.None;

    public IStackFrame OriginatingFrame => myThisObjectReference.OriginatingFrame;

    public IValueRole GetPrimaryRole(IValueFetchOptions options) => myRoleFactory.GetPrimaryRole(this, options);

    #region implemented abstract members of DebuggerHierarchyObject

    /// <summary>
    /// The target object is the parent, so the result appears beneath it in the value hierarchy.
    /// </summary>
    public IDebuggerHierarchyObject Parent => myThisObjectReference;

    #endregion
  }
}
