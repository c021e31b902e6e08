/*
 * Implements the process listener by writing one verbose log line per notification, with no other
 * effect, so a session's process events are traced but not acted on.
 */
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.ControllerScope
{
  public class EmptyProcessListener : IProcessListener
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<EmptyProcessListener>();
    private readonly ILogger myLogger;

    public EmptyProcessListener(MediatorSessionId sessionId)
    {
      // The sublogger name joins the class name and session id, so session 3 logs as
      // "EmptyProcessListener_3" and the Empty id as "EmptyProcessListener_-1".
      myLogger = ourLogger.GetSublogger("EmptyProcessListener" + $"_{sessionId}");
    }

    public void StartNotified(int processId)
    {
      myLogger.Verbose($"{nameof(StartNotified)} pid:{processId}");
    }

    public void ProcessTerminated(int exitCode)
    {
      myLogger.Verbose($"{nameof(ProcessTerminated)} exitCode:{exitCode}");
    }

    public void ProcessWillTerminate(bool willBeDestroyed)
    {
      myLogger.Verbose($"{nameof(ProcessWillTerminate)} willBeDestroyed:{willBeDestroyed}");
    }

    public void ProcessNotStarted() { myLogger.Verbose(nameof(ProcessNotStarted)); }
  }
}
