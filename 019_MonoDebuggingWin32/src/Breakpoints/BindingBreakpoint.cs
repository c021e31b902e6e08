/*
 * Wraps a CorDebug function breakpoint placed in one module at a method token and IL offset, and
 * exposes it through the binding-break-event interface. The constructor ties the breakpoint to a
 * lifetime, so it is deactivated when that lifetime ends, and builds the ID used in log lines from
 * the given id and the module name. Reading Enabled queries the live breakpoint state, and writing
 * it goes through SetEnabled, which logs and then calls Activate. Two breakpoints are equal when
 * they have the same concrete type, offset, method token and module. The line subclass passes its
 * offset and internal flag through, and the method subclass fixes the offset at 0 and marks itself
 * internal.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using Mono.Debugging.Client.Breakpoints;
using JetBrains.Metadata.Access;
using JetBrains.Util;

namespace Mono.Debugging.Win32.Breakpoints;

public abstract class CorBindingBreakpoint : IBindingBreakEvent<ICorDebugModule>
{
  private readonly MetadataToken myMethodToken;
  private readonly Lifetime myLifetime;
  private readonly ICorDebugModule myModule;
  private readonly int myOffset;
  private readonly string myID;
  private IDebuggerBreakEvent? myDebuggerBreakEvent;
  private readonly ILogger myLogger;
  private readonly ICorDebugFunctionBreakpoint myBreakpoint;

  protected CorBindingBreakpoint(
    Lifetime lifetime,
    [NotNull] ILogger logger,
    [NotNull] ICorDebugModule module,
    [NotNull] ICorDebugFunctionBreakpoint breakpoint,
    MetadataToken methodToken,
    int offset,
    bool isInternalBreakEvent,
    string id)
  {
    myLifetime = lifetime;
    myModule = module;
    myLogger = logger;
    myBreakpoint = breakpoint;
    myMethodToken = methodToken;
    myOffset = offset;
    // For example, an id of "bp1" and a module named "App.dll" give "bp1__App.dll", which only
    // appears in the verbose log messages of SetEnabled.
    myID = id + "__" + module.GetNameSafe();
    IsInternalBreakEvent = isInternalBreakEvent;

    // Deactivation runs as a termination callback, and DisableBreakpointSafe swallows any
    // exception, so a failure here never propagates out of lifetime termination.
    lifetime.OnTermination(DisableBreakpointSafe);
  }

  /// <summary>
  /// The wrapper is created on first access and cached, so every later read returns the same
  /// instance around the same breakpoint.
  /// </summary>
  IDebuggerBreakEvent IBindingBreakEvent<ICorDebugModule>.DebuggerBreakEvent => myDebuggerBreakEvent ??= new DebuggerBreakEvent<ICorDebugBreakpoint>(myBreakpoint);

  bool IBindingBreakEvent<ICorDebugModule>.Enabled
  {
    // IsActive returns an HRESULT, and a negative value means failure, so a failed query reports
    // the breakpoint as disabled instead of throwing; otherwise any nonzero flag counts as active.
    get => myBreakpoint.IsActive(out var active) >= 0 && active != 0;
    set => SetEnabled(value);
  }

  private void SetEnabled(bool value)
  {
    myLogger.Verbose($"{(value ? "activate" : "deactivate")} breakpoint: {myID}");
    myBreakpoint.Activate(value);
  }

  private void DisableBreakpointSafe()
  {
    try
    {
      SetEnabled(false);
    }
    catch
    {
      // ignore
    }
  }

  public bool IsInternalBreakEvent { get; }

  public bool Equals(IBindingBreakEvent<ICorDebugModule> bindingBreakEvent)
  {
    if (bindingBreakEvent is not CorBindingBreakpoint corBindingBreakpoint)
      return false;

    // The exact-type check keeps a line breakpoint and a method breakpoint at the same method and
    // offset from being equal; the module is compared by reference.
    return corBindingBreakpoint.GetType() == GetType()
           && corBindingBreakpoint.myOffset == myOffset
           && corBindingBreakpoint.myMethodToken == myMethodToken
           && corBindingBreakpoint.myModule == myModule;
  }

  public bool ModuleEquals(ICorDebugModule module)
  {
    return myModule == module;
  }
}

public class CorBindingLineBreakpoint : CorBindingBreakpoint
{
  public CorBindingLineBreakpoint(
    Lifetime lifetime,
    [NotNull] ILogger logger,
    [NotNull] ICorDebugModule module,
    [NotNull] ICorDebugFunctionBreakpoint breakpoint,
    MetadataToken methodToken,
    int offset,
    bool isInternalBreakEvent,
    string id)
    : base(lifetime, logger, module, breakpoint, methodToken, offset, isInternalBreakEvent, id)
  {
  }
}

public class CorBindingMethodBreakpoint : CorBindingBreakpoint
{
  public CorBindingMethodBreakpoint(
    Lifetime lifetime,
    [NotNull] ILogger logger,
    [NotNull] ICorDebugModule module,
    [NotNull] ICorDebugFunctionBreakpoint breakpoint,
    MetadataToken methodToken,
    string id)
    : base(lifetime, logger, module, breakpoint, methodToken, 0, true, id)
  {
  }
}
