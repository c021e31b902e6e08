// Stands in for the host platform's kinds of thread a task runs on.

namespace JetBrains.Application.Threading.Tasks;

public enum Scheduling
{
  MainThreadDispatcher,
  MainGuard,
  MainDispatcher,
  FreeThreaded
}
