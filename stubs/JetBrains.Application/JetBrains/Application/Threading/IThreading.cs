// Stands in for the host platform's threading services (primary thread, groups of tasks).
namespace JetBrains.Application.Threading;

public interface IThreading
{
  GroupingEvents GroupingEvents { get; }

  ReentrancyGuard ReentrancyGuard { get; }
}
