// Stand-in for the debugger worker's options as its session components receive them.
namespace JetBrains.Debugger.Worker
{
  public interface IDebuggerWorkerOptions
  {
  }
}
