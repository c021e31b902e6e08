// Stands in for the zone of the IDE's Roslyn worker support.
namespace JetBrains.Roslyn.Host;

public interface IRoslynHostSupportZone
{
}
