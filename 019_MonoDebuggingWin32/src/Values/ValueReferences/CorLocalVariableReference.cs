/*
 * Reads, caches and overwrites one local variable of an IL stack frame, located by its IL slot
 * index. The displayed name comes from symbol data when it is present; otherwise it is built from
 * the slot index. The declared type comes from the method body's local entry, with the frame's
 * generic arguments substituted. GetValue goes through a cache, GetValueNoCache asks the frame
 * directly, and SetValue copies into the live slot and then clears the cache.
 */
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Metadata.Reader.API;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Utils;
using System;
using System.Collections.Generic;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32.Values.ValueReferences
{
  public class CorLocalVariableReference : ICachedValueReference<ICorValue>
  {
    /// <summary>
    /// May be null; DefaultName then falls back to a name built from myIlIndex.
    /// </summary>
    [CanBeNull]private readonly IManagedLocalVariable? mySymbolVariable;
    /// <summary>
    /// May be null, and so may its Type; either case makes DeclaredType null.
    /// </summary>
    private readonly IMethodBodyLocalVariable? myMethodBodyLocalVariable;
    private readonly IDictionary<IMetadataTypeParameter, IMetadataType> myFrameSubstitution;
    /// <summary>
    /// The slot index used both to read the local from the frame and to name it when no symbol is
    /// present.
    /// </summary>
    private readonly int myIlIndex;
    private readonly IStackFrame<ICorFrame> myFrame;
    private readonly IValueRoleFactory<ICorValue> myRoleFactory;
    private readonly FetchedCachedValue<ICorValue> myValue;

    public CorLocalVariableReference([CanBeNull] IManagedLocalVariable? symbolVariable, IMethodBodyLocalVariable? methodBodyLocalVariable,
                                     IDictionary<IMetadataTypeParameter, IMetadataType> frameSubstitution, int ilIndex, IStackFrame<ICorFrame> frame,
                                     IValueRoleFactory<ICorValue> roleFactory)
    {
      mySymbolVariable = symbolVariable;
      myMethodBodyLocalVariable = methodBodyLocalVariable;
      myFrameSubstitution = frameSubstitution;
      myIlIndex = ilIndex;
      myFrame = frame;
      myRoleFactory = roleFactory;
      myValue = this.CreateCachedValue(roleFactory.IsValid);
    }

    /// <summary>
    /// Replaces the frame's generic type parameters with their concrete types, so a local declared
    /// as T in a frame where T is string reports string.
    /// </summary>
    public IMetadataTypeLite? DeclaredType => myMethodBodyLocalVariable?.Type?.SubstituteGenericArguments(myFrameSubstitution).ToLite();

    public string DefaultName => mySymbolVariable?.Name ?? ValueReferenceNamingUtil.GetNameForIndexedLocal(myIlIndex);

    public ICorValue GetValueNoCache(IValueFetchOptions options)
    {
      // Only IL frames give access to locals; other frames fail with a local variable read error
      // instead of returning null.
      if (myFrame.Frame is not ICorIlFrame ilFrame) throw ValueErrors.LocalVariableReadError("The frame is not IL frame");
      var local = ilFrame.GetLocalVariable(myIlIndex);
      return local;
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
      // Writes into a freshly fetched slot value rather than the cached one, then clears the cache
      // so the next GetValue reads the new contents.
      var targetValue = GetValueNoCache(options);
      value.Value.CopyTo(targetValue.Value, false);
      myValue.Reset();
    }

    public ValueOriginKind OriginKind => ValueOriginKind.LocalVariable;
    public ValueFlags DefaultFlags => ValueFlags.CanSetValue;
    public IStackFrame OriginatingFrame => myFrame;

    public IValueRole GetPrimaryRole(IValueFetchOptions options)
    {
      return myRoleFactory.GetPrimaryRole(this, options);
    }
    /// <summary>
    /// The parent in the debugger hierarchy is the owning frame, the same object as
    /// OriginatingFrame.
    /// </summary>
    public IDebuggerHierarchyObject Parent => myFrame;
  }
}
