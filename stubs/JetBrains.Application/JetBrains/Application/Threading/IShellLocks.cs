// Stands in for the host platform's read/write locks and primary-thread access.
using System;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Threading;

public interface IShellLocks : IThreading
{
  TaskHost Tasks { get; }

  IDisposable UsingReadLock();

  void ExecuteOrQueue(Lifetime lifetime, string name, Action action);

  JetBrains.Threading.GroupingEvent CreateGroupingEvent(Lifetime lifetime, string name, TimeSpan waitTime, Action action);
}
