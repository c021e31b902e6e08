// Stand-in for the debugger worker's mark of start infos that carry how a runtime executes the debuggee; none of its members are called.
namespace JetBrains.DebuggerWorker.Execution
{
  public interface IRuntimeExecution
  {
  }
}
