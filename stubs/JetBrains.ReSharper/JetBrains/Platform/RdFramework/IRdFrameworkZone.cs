// Stands in for the IDE's zone of the protocol framework.
namespace JetBrains.Platform.RdFramework;

public interface IRdFrameworkZone
{
}
