/*
 * Binds an exception catchpoint without tying it to any module or native breakpoint. It keeps an
 * enabled flag under a lock, and the flag is cleared when the catchpoint's lifetime ends. Reads
 * and writes of Enabled go through the lifetime's execute-if-alive cookie, so after termination
 * reads return false and writes are dropped. Equality compares the catchpoint's filter settings
 * and exception name, not the object itself.
 */
using JetBrains.Annotations;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Breakpoints;

namespace Mono.Debugging.Win32.Breakpoints;

public class CorBindingCatchpoint : IBindingBreakEvent<ICorDebugModule>
{
  /// <summary>
  /// Starts false, is changed only through the Enabled setter while the lifetime is alive, and is
  /// reset to false on termination.
  /// </summary>
  private bool myIsEnabled;
  private readonly Catchpoint myCatchpoint;
  private readonly object myLock = new();

  public CorBindingCatchpoint([NotNull]Catchpoint catchpoint)
  {
    myCatchpoint = catchpoint;
    // Takes the same lock as Enabled, so the reset never interleaves with a read or write of the
    // flag.
    myCatchpoint.Lifetime.OnTermination(() =>
    {
      lock (myLock)
      {
        myIsEnabled = false;
      }
    });
  }

  /// <summary>
  /// Returns null: this binding has no native debugger event behind it.
  /// </summary>
  public IDebuggerBreakEvent DebuggerBreakEvent => null;

  public bool IsInternalBreakEvent => true;

  public bool Enabled
  {
    get
    {
      using (var executeAliveCookie = myCatchpoint.Lifetime.UsingExecuteIfAlive())
      {
        lock (myLock)
        {
          // Gives false once the lifetime has ended, even if the flag was left true.
          return executeAliveCookie.Succeed && myIsEnabled;
        }
      }
    }
    set
    {
      using (var executeAliveCookie = myCatchpoint.Lifetime.UsingExecuteIfAlive())
      {
        // A write after termination is ignored, so the flag cannot be turned back on.
        if (!executeAliveCookie.Succeed)
          return;

        lock (myLock)
        {
          myIsEnabled = value;
        }
      }
    }
  }

  /// <summary>
  /// Equal when all six break-condition flags and the exception name match; the enabled state and
  /// lifetime are not compared.
  /// </summary>
  public bool Equals(IBindingBreakEvent<ICorDebugModule> bindingBreakEvent)
    => bindingBreakEvent is CorBindingCatchpoint catchpoint
       && myCatchpoint.IncludeSubclasses == catchpoint.myCatchpoint.IncludeSubclasses
       && myCatchpoint.BreakIfThrownInUserCode == catchpoint.myCatchpoint.BreakIfThrownInUserCode
       && myCatchpoint.BreakIfThrownInExternalCode == catchpoint.myCatchpoint.BreakIfThrownInExternalCode
       && myCatchpoint.BreakIfHandledByUserCode == catchpoint.myCatchpoint.BreakIfHandledByUserCode
       && myCatchpoint.BreakIfHandledByOtherCode == catchpoint.myCatchpoint.BreakIfHandledByOtherCode
       && myCatchpoint.BreakIfUnhandled == catchpoint.myCatchpoint.BreakIfUnhandled
       && myCatchpoint.ExceptionName == catchpoint.myCatchpoint.ExceptionName;

  /// <summary>
  /// Matches no module, so BindBreakEventsForModule in CorBreakpointsManager never counts a
  /// catchpoint as already bound to the module it checks.
  /// </summary>
  public bool ModuleEquals(ICorDebugModule module) => false;
}
