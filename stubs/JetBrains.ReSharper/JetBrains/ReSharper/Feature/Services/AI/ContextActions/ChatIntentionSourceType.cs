// Stands in for the IDE AI assistant's kinds of place a chat request comes from.

namespace JetBrains.ReSharper.Feature.Services.AI.ContextActions;

public enum ChatIntentionSourceType
{
  Razor,
}
