// Stands in for the IDE AI assistant's verdicts on a completion reply.

namespace JetBrains.ReSharper.Feature.Services.AI.CodeCompletion;

public enum CompletionResult
{
  Success,
  SmthInsert,
  Failed,
  Duplication,
}
