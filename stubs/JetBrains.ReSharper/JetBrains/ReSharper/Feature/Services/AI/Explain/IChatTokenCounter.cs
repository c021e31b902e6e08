// Stands in for the IDE AI assistant's count of the model tokens a text takes.

namespace JetBrains.ReSharper.Feature.Services.AI.Explain;

public interface IChatTokenCounter
{
  int CountTokens(string text);
}
