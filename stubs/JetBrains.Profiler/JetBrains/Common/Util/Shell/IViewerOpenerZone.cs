// Stands in for the profiler libraries' zone of the snapshot viewer opener.
namespace JetBrains.Common.Util.Shell;

public interface IViewerOpenerZone
{
}
