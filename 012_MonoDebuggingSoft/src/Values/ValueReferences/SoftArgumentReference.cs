/*
 * Exposes one parameter of a suspended stack frame as a cached, writable value reference. Reads go
 * through a fetched cache whose fill calls GetValueNoCache, which asks the frame for the
 * parameter's value. Writes set the value on the frame and then reset the cache, so the next read
 * fetches it again. The type and name come from the parameter metadata, and the role comes from
 * the supplied role factory.
 */
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Soft.MetadataLite;
using Mono.Debugging.Soft.MetadataLite.SoftMetadataLite;
using Mono.Debugging.Soft.TypeSystem;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Soft.Values.ValueReferences
{
  public class SoftArgumentReference : ICachedValueReference<Value>
  {
    private readonly IStackFrame<StackFrame> myFrame;
    private readonly ParameterInfoMirror myParameterInfo;
    private readonly IValueRoleFactory<Value> myRoleFactory;
    private readonly FetchedCachedValue<Value> myCachedValue;

    public SoftArgumentReference(IStackFrame<StackFrame> frame, ParameterInfoMirror parameterInfo, IValueRoleFactory<Value> roleFactory)
    {
      myFrame = frame;
      myParameterInfo = parameterInfo;
      myRoleFactory = roleFactory;
      // The cache is built with this reference, so filling it calls back into GetValueNoCache.
      myCachedValue = ValueReferenceEx.CreateCachedValue(this);
    }

    public IMetadataTypeLite DeclaredType => myParameterInfo.ParameterType.ToLite();

    public string DefaultName => myParameterInfo.Name;

    public Value GetValue(IValueFetchOptions options) => myCachedValue.Get(options);

    /// <summary>
    /// Always reported as writable with CanSetValue; whether the runtime accepts a write is left to
    /// the frame's SetValue.
    /// </summary>
    public bool IsWriteable => true;

    public void SetValue(Value value, IValueFetchOptions options)
    {
      myFrame.Frame.SetValue(myParameterInfo, value);
      myCachedValue.Reset();
    }

    public ValueOriginKind OriginKind => ValueOriginKind.Method;

    public ValueFlags DefaultFlags => ValueFlags.CanSetValue;

    public Client.CallStacks.IStackFrame OriginatingFrame => myFrame;

    public IValueRole GetPrimaryRole(IValueFetchOptions options) => myRoleFactory.GetPrimaryRole(this, options);

    public Value GetValueNoCache(IValueFetchOptions options) => myFrame.Frame.GetValue(myParameterInfo);

    public void ResetCache() => myCachedValue.Reset();

    /// <summary>
    /// The frame is the parent in the debugger hierarchy, as it is for locals and this.
    /// </summary>
    public IDebuggerHierarchyObject Parent => myFrame;
  }
}
