/*
 * Exposes one local variable of a suspended stack frame as a cached, writable value reference,
 * built the same way as the argument reference. Reads go through a fetched cache whose fill calls
 * GetValueNoCache, which asks the frame for the variable. Writes set the variable on the frame and
 * then reset the cache. The declared type comes from the variable's metadata, and the role comes
 * from the supplied role factory.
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
  public class SoftLocalVariableReference : ICachedValueReference<Value>
  {
    private readonly IStackFrame<StackFrame> myFrame;
    private readonly LocalVariable myLocalVariable;
    private readonly IValueRoleFactory<Value> myRoleFactory;
    private readonly FetchedCachedValue<Value> myCachedValue;

    public SoftLocalVariableReference(IStackFrame<StackFrame> frame, LocalVariable localVariable, IValueRoleFactory<Value> roleFactory)
    {
      myFrame = frame;
      myLocalVariable = localVariable;
      myRoleFactory = roleFactory;
      myCachedValue = ValueReferenceEx.CreateCachedValue(this);
    }

    public IMetadataTypeLite DeclaredType => myLocalVariable.Type.ToLite();

    /// <summary>
    /// A null or empty variable name falls back to a name built from the variable's slot index, so
    /// a nameless local still gets a display name.
    /// </summary>
    public string DefaultName => string.IsNullOrEmpty(myLocalVariable.Name) ? ValueReferenceNamingUtil.GetNameForIndexedLocal(myLocalVariable.Index) : myLocalVariable.Name;

    public Value GetValue(IValueFetchOptions options) => myCachedValue.Get(options);

    /// <summary>
    /// Always writable here; any rejection would come from the frame's SetValue call.
    /// </summary>
    public bool IsWriteable => true;

    public void SetValue(Value value, IValueFetchOptions options)
    {
      myFrame.Frame.SetValue(myLocalVariable, value);
      // Reset after the write so the next read fetches the new value from the frame instead of
      // returning the stale cached one.
      myCachedValue.Reset();
    }

    /// <summary>
    /// Reports the LocalVariable origin kind, not Method as arguments do.
    /// </summary>
    public ValueOriginKind OriginKind => ValueOriginKind.LocalVariable;

    public ValueFlags DefaultFlags => ValueFlags.CanSetValue;

    public Client.CallStacks.IStackFrame OriginatingFrame => myFrame;

    public IValueRole GetPrimaryRole(IValueFetchOptions options) => myRoleFactory.GetPrimaryRole(this, options);

    public Value GetValueNoCache(IValueFetchOptions options) => myFrame.Frame.GetValue(myLocalVariable);

    public void ResetCache() => myCachedValue.Reset();

    public IDebuggerHierarchyObject Parent => myFrame;
  }
}
