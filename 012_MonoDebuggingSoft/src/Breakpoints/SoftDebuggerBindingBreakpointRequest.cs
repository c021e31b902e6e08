/*
 * Defines the runtime requests that bind breakpoints and catchpoints into modules. A breakpoint
 * request is identified by its method id and offset, and its module is matched by id. Line and
 * method breakpoints share that logic and differ only in how they are built: a method breakpoint
 * always uses offset 0 and is internal. A catchpoint request is identified by its type's id and
 * belongs to that type's module.
 */
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using Mono.Debugger.Soft;
using Mono.Debugging.Client.Breakpoints;

namespace Mono.Debugging.Soft.Breakpoints
{
  public abstract class SoftDebuggerBindingBreakpointRequest : SoftDebuggerBindingRequestBase
  {
    /// <summary>
    /// These are public mutable fields. Equals reads Offset and MethodId, and ModuleEquals reads
    /// ModuleId, so changing them after binding changes which bindings and modules match.
    /// </summary>
    public int Offset;
    public long MethodId;
    public long ModuleId;

    public override bool IsInternalBreakEvent { get; }

    public SoftDebuggerBindingBreakpointRequest(Lifetime lifetime,
                                                [NotNull] EventRequest request,
                                                int offset,
                                                long methodId,
                                                long moduleId,
                                                [NotNull] SoftDebuggerSession session,
                                                bool isInternalBreakpoint)
      : base(lifetime, request, session)
    {
      Offset = offset;
      MethodId = methodId;
      ModuleId = moduleId;
      IsInternalBreakEvent = isInternalBreakpoint;
    }

    public override bool Equals(IBindingBreakEvent<ModuleMirror> bindingBreakEvent)
    {
      // Requires the exact same runtime type, so a line and a method breakpoint with equal method
      // id and offset are never equal. ModuleId is not compared here.
      return bindingBreakEvent is SoftDebuggerBindingBreakpointRequest bindingBreakpointRequest &&
             bindingBreakEvent.GetType() == GetType() &&
             Offset == bindingBreakpointRequest.Offset &&
             MethodId == bindingBreakpointRequest.MethodId;
    }

    public override bool ModuleEquals(ModuleMirror module)
    {
      return ModuleId == module.Id;
    }
  }

  public class SoftDebuggerBindingCatchpointRequest : SoftDebuggerBindingRequestBase
  {
    public TypeMirror Type { get; }
    /// <summary>
    /// Catchpoints are always internal break events, unlike breakpoints, which take the flag from
    /// their constructor.
    /// </summary>
    public override bool IsInternalBreakEvent => true;

    public SoftDebuggerBindingCatchpointRequest(Lifetime lifetime,
                                                [NotNull] EventRequest request,
                                                [NotNull] TypeMirror type,
                                                [NotNull] SoftDebuggerSession session)
      : base(lifetime, request, session)
    {
      Type = type;
    }

    public override bool Equals(IBindingBreakEvent<ModuleMirror> bindingBreakEvent)
    {
      // Compares by type id only. Because of the `is` test, an instance of a subclass with the
      // same type id also counts as equal.
      return bindingBreakEvent is SoftDebuggerBindingCatchpointRequest bindingCatchpointRequest &&
             Type.Id == bindingCatchpointRequest.Type.Id;
    }

    public override bool ModuleEquals(ModuleMirror module)
    {
      // The catchpoint belongs only to the module that declares its type.
      return module.Id == Type.Module.Id;
    }
  }

  public class SoftDebuggerBindingLineBreakpointRequest : SoftDebuggerBindingBreakpointRequest
  {
    public SoftDebuggerBindingLineBreakpointRequest(Lifetime lifetime,
                                                    [NotNull] EventRequest request,
                                                    int offset,
                                                    long methodId,
                                                    long moduleId,
                                                    [NotNull] SoftDebuggerSession session,
                                                    bool isInternalBreakpoint)
      : base(lifetime, request, offset, methodId, moduleId, session, isInternalBreakpoint)
    {
    }
  }

  public class SoftDebuggerBindingMethodBreakpointRequest : SoftDebuggerBindingBreakpointRequest
  {
    /// <summary>
    /// Method breakpoints pass a fixed offset of 0 and true for internal, so callers can't set
    /// either.
    /// </summary>
    public SoftDebuggerBindingMethodBreakpointRequest(Lifetime lifetime,
                                                      [NotNull] EventRequest request,
                                                      long methodId,
                                                      long moduleId,
                                                      [NotNull] SoftDebuggerSession session)
      : base(lifetime, request, 0, methodId, moduleId, session, true)
    {
    }
  }
}
