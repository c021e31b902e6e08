/*
 * Base for the roles built over heap value references. It keeps the reified type, the originating
 * heap reference, the process interface and the options passed at creation. The reference is
 * exposed both through the generic value-reference interface and as its heap base type, so derived
 * roles can reach addresses, the session and the process.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.TypeSystem;
using Mono.Debugging.Win32.TypeSystem;

namespace Mono.Debugging.Win32.HeapView
{
  public abstract class CorHeapRoleBase : IMutableToObjectValueRole
  {
    [NotNull] private readonly CorHeapValueReferenceBase myValueReference;

    protected CorHeapRoleBase(
      [NotNull] CorReifiedType reifiedType, 
      [NotNull] CorHeapValueReferenceBase valueReference,
      [NotNull] ICorDebugProcess5 corDebugProcess, 
      [NotNull] IValueFetchOptions creationOptions)
    {
      ReifiedType = reifiedType;
      myValueReference = valueReference;
      CorDebugProcess = corDebugProcess;
      CreationOptions = creationOptions;
    }

    /// <summary>
    /// Taken from the heap reference rather than stored, so the role always reports the session its
    /// reference belongs to.
    /// </summary>
    [NotNull] public CorDebuggerSession DebuggerSession => HeapReference.DebuggerSession;

    [NotNull] protected ICorDebugProcess5 CorDebugProcess { get; }

    [NotNull] public IReifiedType ReifiedType { get; }

    [NotNull] public IValueReference<ICorValue> ValueReference => myValueReference;

    [NotNull] public CorHeapValueReferenceBase HeapReference => myValueReference;

    [NotNull] [Obsolete("Please pass IValueFetchOptions to the method explicitly. Using CreationOptions may break NSE scenarios.")]
    public IValueFetchOptions CreationOptions { get; }

    /// <summary>
    /// Heap roles cannot be turned into ordinary object roles, so every call throws
    /// NotSupportedException.
    /// </summary>
    public IObjectValueRole<ICorValue> ToObject()
    {
      throw new NotSupportedException($"Heap value role doesn't support {nameof(ToObject)} transition");
    }

    /// <summary>
    /// The non-generic interface path forwards to the public method, so it throws the same way.
    /// </summary>
    IObjectValueRole IMutableToObjectValueRole.ToObject()
    {
      return ToObject();
    }
  }
}
