/*
 * Reads, caches and overwrites one argument of an IL stack frame. GetValue serves it from a cache
 * built in the constructor, while GetValueNoCache asks the frame directly each time. SetValue
 * copies the new value into the live argument and then clears the cache, so the next GetValue
 * reads the frame again. Subclasses supply only the argument index and the name, type and flags
 * shown to the user.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Values.ValueReferences
{
  public abstract class CorArgumentReferenceBase : ICachedValueReference<ICorValue>
  {
    private readonly IStackFrame<ICorFrame> myFrame;
    private readonly IValueRoleFactory<ICorValue> myRoleFactory;
    /// <summary>
    /// The cache is created with the role factory's IsValid as its validity check.
    /// </summary>
    private readonly FetchedCachedValue<ICorValue> myValue;

    protected CorArgumentReferenceBase(IStackFrame<ICorFrame> frame, IValueRoleFactory<ICorValue> roleFactory)
    {
      myFrame = frame;
      myRoleFactory = roleFactory;
      myValue = this.CreateCachedValue(roleFactory.IsValid);
    }

    protected abstract int ArgumentIndex { get; }

    public ICorValue GetValueNoCache(IValueFetchOptions options)
    {
      // Only IL frames expose arguments; for any other kind of frame, reading fails with an
      // argument read error instead of returning null.
      if (myFrame.Frame is not ICorIlFrame ilFrame) throw ValueErrors.ArgumentReadError("The frame is not IL frame");
      var argument = ilFrame.GetArgument(ArgumentIndex);
      return argument;
    }

    public ICorValue GetValue(IValueFetchOptions options)
    {
      return myValue.Get(options);
    }

    public bool IsWriteable => true;

    public void ResetCache()
    {
      myValue.Reset();
    }

    public void SetValue(ICorValue value, IValueFetchOptions options)
    {
      // Fetches the live argument and bypasses the cache, so the copy lands in the current frame
      // slot and not in a value read earlier.
      var targetValue = GetValueNoCache(options);
      value.Value.CopyTo(targetValue.Value, false);
      // Without this reset, GetValue would keep returning the value cached before the write.
      myValue.Reset();
    }

    public abstract string DefaultName { get; }
    public abstract IMetadataTypeLite? DeclaredType { get; }
    public abstract ValueOriginKind OriginKind { get; }
    public abstract ValueFlags DefaultFlags { get; }
    public IStackFrame OriginatingFrame => myFrame;

    public IValueRole GetPrimaryRole(IValueFetchOptions options)
    {
      return myRoleFactory.GetPrimaryRole(this, options);
    }
    public IDebuggerHierarchyObject Parent => myFrame;
  }
}
