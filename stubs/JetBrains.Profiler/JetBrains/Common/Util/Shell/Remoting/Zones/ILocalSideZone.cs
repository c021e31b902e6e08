// Stands in for the profiler libraries' zone of the side that runs the profiled processes on this machine.
namespace JetBrains.Common.Util.Shell.Remoting.Zones;

public interface ILocalSideZone
{
}
