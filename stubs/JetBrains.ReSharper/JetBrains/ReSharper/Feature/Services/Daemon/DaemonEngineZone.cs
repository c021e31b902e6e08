// Stands in for the IDE's zone of its background analysis engine.
namespace JetBrains.ReSharper.Feature.Services.Daemon;

public interface DaemonEngineZone
{
}
