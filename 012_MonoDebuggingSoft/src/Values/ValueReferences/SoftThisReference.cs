/*
 * Exposes the 'this' value of a suspended stack frame as a cached value reference. Its declared
 * type is the declaring type of the frame's method. Reads ask the frame for 'this' through the
 * shared fetched cache. Writes replace it with SetThis and then clear the cache so the next read
 * fetches again.
 */
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Soft.CallStacks;
using Mono.Debugging.Soft.MetadataLite;
using Mono.Debugging.Soft.MetadataLite.SoftMetadataLite;
using Mono.Debugging.Soft.TypeSystem;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Soft.Values.ValueReferences
{
  public class SoftThisReference : ICachedValueReference<Value>
  {
    private readonly IStackFrame<StackFrame> myFrame;
    private readonly IValueRoleFactory<Value> myRoleFactory;
    private readonly FetchedCachedValue<Value> myCachedValue;

    public SoftThisReference(IStackFrame<StackFrame> frame, IValueRoleFactory<Value> roleFactory)
    {
      myFrame = frame;
      myRoleFactory = roleFactory;
      myCachedValue = ValueReferenceEx.CreateCachedValue(this);
    }

    public IMetadataTypeLite DeclaredType => myFrame.GetSoftFrame().Method.DeclaringType.ToLite();

    public string DefaultName => ValueReferenceNamingUtil.GetThisName();

    public Value GetValue(IValueFetchOptions options) => myCachedValue.Get(options);

    /// <summary>
    /// Writable only when the frame's method belongs to a value type; for a reference type this is
    /// false, even though DefaultFlags still reports CanSetValue.
    /// </summary>
    public bool IsWriteable => myFrame.Frame.Method.DeclaringType.IsValueType;

    public void SetValue(Value value, IValueFetchOptions options)
    {
      myFrame.Frame.SetThis(value);
      // Cleared after SetThis so a later read returns the replaced value, not the cached one.
      myCachedValue.Reset();
    }

    public ValueOriginKind OriginKind => ValueOriginKind.This;

    public ValueFlags DefaultFlags => ValueFlags.CanSetValue;

    public Client.CallStacks.IStackFrame OriginatingFrame => myFrame;

    public IValueRole GetPrimaryRole(IValueFetchOptions options) => myRoleFactory.GetPrimaryRole(this, options);

    public Value GetValueNoCache(IValueFetchOptions options) => myFrame.Frame.GetThis();

    public void ResetCache() => myCachedValue.Reset();

    public IDebuggerHierarchyObject Parent => myFrame;
  }
}
