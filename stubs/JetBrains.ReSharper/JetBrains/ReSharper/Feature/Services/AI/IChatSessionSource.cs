// Stands in for the IDE AI assistant's origin of a chat session.
using JetBrains.Rider.Model;

namespace JetBrains.ReSharper.Feature.Services.AI;

public interface IChatSessionSource
{
  RdAiMessageSource Source { get; }
}
