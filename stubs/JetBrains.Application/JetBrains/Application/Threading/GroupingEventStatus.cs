// Stands in for the host platform's states of a grouping event.

namespace JetBrains.Application.Threading;

public enum GroupingEventStatus
{
  Running,
  AllActivitiesFinished
}
