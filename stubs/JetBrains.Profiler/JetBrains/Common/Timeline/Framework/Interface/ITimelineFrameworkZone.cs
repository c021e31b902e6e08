// Stands in for the profiler libraries' zone of the timeline framework.
namespace JetBrains.Common.Timeline.Framework.Interface;

public interface ITimelineFrameworkZone
{
}
