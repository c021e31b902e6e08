// Stands in for the host platform's rules of how incoming firings prolong a grouping event's wait.

namespace JetBrains.Application.Threading;

public enum GroupingEventProlongation
{
  ProlongForEachIncomingSignal
}
