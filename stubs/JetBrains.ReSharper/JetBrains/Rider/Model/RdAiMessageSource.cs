// Stands in for the IDE model's source of a message that opens an AI chat.

namespace JetBrains.Rider.Model;

public enum RdAiMessageSource
{
  User,
  Explain,
  ContextAction,
  Completion,
  Test,
  Commit,
  Dpa
}
