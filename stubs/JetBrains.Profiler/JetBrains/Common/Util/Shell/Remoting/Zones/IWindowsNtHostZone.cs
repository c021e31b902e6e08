// Stands in for the profiler libraries' zone of a Windows host.
namespace JetBrains.Common.Util.Shell.Remoting.Zones;

public interface IWindowsNtHostZone
{
}
