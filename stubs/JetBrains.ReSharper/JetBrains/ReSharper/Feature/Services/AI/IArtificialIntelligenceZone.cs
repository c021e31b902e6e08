// Stands in for the IDE's zone of the AI assistant features.
namespace JetBrains.ReSharper.Feature.Services.AI;

public interface IArtificialIntelligenceZone
{
}
