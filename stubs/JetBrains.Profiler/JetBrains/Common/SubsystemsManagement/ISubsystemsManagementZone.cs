// Stands in for the profiler libraries' zone of their subsystem management.
namespace JetBrains.Common.SubsystemsManagement;

public interface ISubsystemsManagementZone
{
}
