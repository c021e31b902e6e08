/*
 * Runtime task for callbacks with no handler; it only resumes the debuggee when the base rules
 * allow. A COM error whose HRESULT the log reports as process termination is traced. Other errors
 * are swallowed only once the session has exited, and anything else propagates to the caller of
 * Run.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Debugger.CorApi.ComInterop.Eventing;
using JetBrains.Diagnostics;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Mono.Debugging.Win32.RuntimeEventProcessing
{
  public class UnhandledRuntimeTask<TArg> : RuntimeTask<TArg> where TArg : CorEventArgs
  {
    private readonly ILogger myLogger = Logger.GetLogger<RuntimeTask<TArg>>();

    public UnhandledRuntimeTask(CorDebuggerSession session, TArg eventArgs) : base(session, eventArgs)
    {
    }

    protected override void DoRun()
    {
      myLogger.WhenTrace()?.Log($"Callback {this} received, it's unhandled event, execute process continue");
      try
      {
        ContinueIfNecessary();
      }
      catch (COMException exception) when (exception.HResult == unchecked((int)0x80131301))
      {
        myLogger.Trace($"Failed to process runtime event: {this}, because process is terminated");
      }
      catch (Exception exception) when (mySession.HasExited)
      {
        myLogger.Warn(exception, $"Failed to process runtime event: {this}. But session is terminated");
      }
      finally
      {
        myLogger.WhenTrace()?.Log($"Process Callback {this} finished");
      }
    }
  }
}
