// Stands in for the IDE AI assistant's choice of the model whose tokens are counted.

namespace JetBrains.ReSharper.Feature.Services.AI.Explain;

public enum TokenProfile
{
  Default,
  GPT35
}
