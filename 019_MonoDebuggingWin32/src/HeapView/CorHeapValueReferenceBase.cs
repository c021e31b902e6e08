/*
 * Common base of every heap-view value reference, holding the session, process, type universe and
 * role factory shared by the roles built from it. These references are read-only and tied to no
 * stack frame: reading an ordinary value, writing, or asking for the originating frame all throw.
 * The only way to inspect the value is GetPrimaryRole, which hands the reference to the role
 * factory. Derived classes supply the location, type id, element kind and boxing flag that the
 * factory dispatches on.
 */
using System;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.UI.Interop;
using JetBrains.Util;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.Win32.TypeSystem;

namespace Mono.Debugging.Win32.HeapView
{
  public abstract class CorHeapValueReferenceBase : IValueReference<ICorValue>, INoFrameReference, INoRealValueReference
  {
    [NotNull] internal CorDebuggerSession DebuggerSession { [MustUseReturnValue] get; }

    [NotNull] internal ICorDebugProcess5 Process { [MustUseReturnValue] get; }

    [NotNull] internal CorTypeUniverse TypeUniverse { [MustUseReturnValue] get; }

    [NotNull] internal CorHeapValueRoleFactory RoleFactory { [MustUseReturnValue] get; }

    protected CorHeapValueReferenceBase(
      [NotNull] ICorDebugProcess5 process5,
      [NotNull] CorTypeUniverse   corTypeUniverse, 
      [NotNull] CorHeapValueRoleFactory roleFactory, 
      [NotNull] CorDebuggerSession corDebuggerSession)
    {
      RoleFactory = roleFactory;
      DebuggerSession = corDebuggerSession;
      Process     = process5;
      TypeUniverse    = corTypeUniverse;
    }

    /// <summary>
    /// Builds a fresh role on every call by passing this reference and the options to the factory.
    /// </summary>
    public IValueRole GetPrimaryRole(IValueFetchOptions options)
    {
      return RoleFactory.GetHeapValueRole(this, options);
    }

    public ICorValue GetValue(IValueFetchOptions options)
    {
      throw ValueErrors.ValueError("Heap reference doesn't provide ordinary values");
    }

    [MustUseReturnValue]
    public bool IsWriteable => false;

    public void SetValue(ICorValue value, IValueFetchOptions options)
    {
       throw ValueErrors.ReadOnlyReference("The value is read-only");
    }

    [MustUseReturnValue]
    public virtual ValueFlags DefaultFlags => ValueFlags.CanWatch;


    [NotNull] [MustUseReturnValue] 
    public abstract IMetadataTypeLite DeclaredType { get; }

    [NotNull] [MustUseReturnValue] 
    public abstract string DefaultName { get; }

    [MustUseReturnValue]
    public abstract ValueOriginKind OriginKind { get; }

    public IStackFrame OriginatingFrame
    {
      get
      {
        throw new InvalidOperationException("Do not access frame of heap object");
      }
    }

    /// <summary>
    /// Resolved from TypeId through the process on each access, with the HRESULT asserted through
    /// HResultsEx. Subclasses that already hold the type override this.
    /// </summary>
    [CanBeNull] [MustUseReturnValue] public virtual ICorDebugType CorDebugType
    {
      get
      {
        HResultsEx.AssertSucceeded(Process.GetTypeForTypeID(TypeId, out var corDebugType), "myProcess5.GetTypeForTypeID(TypeId, out corDebugType)");
        return corDebugType;
      }
    }

    [MustUseReturnValue]
    public abstract CorElementType CorElementType { get; }

    
    /// <summary>
    /// The address actually read for the value. It defaults to Address, and the role factory treats
    /// zero here as a null reference.
    /// </summary>
    [MustUseReturnValue]
    public virtual ulong ExactValueAddress => Address;

    /// <summary>
    /// Location of the reference itself: the object for a top-level heap object, or the slot for an
    /// array element or field.
    /// </summary>
    [MustUseReturnValue]
    public abstract ulong Address { get; }

    [MustUseReturnValue]
    public abstract COR_TYPEID TypeId { get; }

    [CanBeNull] [MustUseReturnValue]
    public abstract IDebuggerHierarchyObject Parent { get; }

    /// <summary>
    /// Decides how roles and derived addresses treat the value, for example whether a parent
    /// object's box offset is added when locating its fields.
    /// </summary>
    [MustUseReturnValue]
    public abstract bool IsBoxed { get; }
  }
}
