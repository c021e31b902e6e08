// Stands in for the IDE's zone of the background analysis with its highlightings.
namespace JetBrains.ReSharper.Feature.Services.Daemon;

public interface DaemonZone
{
}
