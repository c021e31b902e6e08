// Stands in for the profiler libraries' event log of a timeline snapshot: the time range it covers.
using JetBrains.Common.Util.Transforms;

namespace JetBrains.Common.Timeline.EventLog.Interface;

public interface ILogStorage
{
  ModelRange Range { get; }
}
