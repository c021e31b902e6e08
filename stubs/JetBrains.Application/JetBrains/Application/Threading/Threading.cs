// Stands in for the host platform's threading services; the host here runs everything on the caller's thread.
using System;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Threading;

[ShellComponent]
public class Threading : IShellLocks
{
  public GroupingEvents GroupingEvents { get; } = new();

  public ReentrancyGuard ReentrancyGuard { get; } = new();

  public TaskHost Tasks { get; } = new();

  public IDisposable UsingReadLock() => new ReadLockCookie();

  public void ExecuteOrQueue(Lifetime lifetime, string name, Action action) => ReentrancyGuard.ExecuteOrQueue(lifetime, name, action);

  public JetBrains.Threading.GroupingEvent CreateGroupingEvent(Lifetime lifetime, string name, TimeSpan waitTime, Action action) =>
    new(lifetime, name, waitTime, action);

  private sealed class ReadLockCookie : IDisposable
  {
    public void Dispose()
    {
    }
  }
}
