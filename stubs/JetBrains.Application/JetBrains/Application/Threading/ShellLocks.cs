// Stands in for the host platform's shell locks of a process's shell: the threading services, for the shell's lifetime.
using JetBrains.Lifetimes;

namespace JetBrains.Application.Threading;

public class ShellLocks : Threading
{
  public ShellLocks(Lifetime lifetime, object? threadingMonitor)
  {
  }
}
