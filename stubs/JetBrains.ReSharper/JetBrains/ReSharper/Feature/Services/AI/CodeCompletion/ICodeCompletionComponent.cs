// Stands in for the IDE AI assistant's per-language entry of code completion.
using System.Collections.Generic;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;
using JetBrains.ReSharper.Feature.Services.AI.Explain;

namespace JetBrains.ReSharper.Feature.Services.AI.CodeCompletion;

public interface ICodeCompletionComponent
{
  bool IsApplicable(ProjectFileType? projectFileType, bool allowExperimental);

  bool TryCreateCompletionCodeSet(CodeCompletionContext codeCompletionContext, IChatTokenCounter tokenCounter, string marker, out IReadOnlyCollection<CodeSet>? codeSets);

  bool TryCreateCompletionSession(CodeCompletionContext codeCompletionContext, IChatTokenCounter tokenCounter, out ICodeCompletionSession? completionSession, out string? requestMessage);
}
