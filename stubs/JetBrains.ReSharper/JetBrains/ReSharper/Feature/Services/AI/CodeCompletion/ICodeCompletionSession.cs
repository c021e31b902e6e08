// Stands in for the IDE AI assistant's completion session of one language: the code for the prompt, the check of the reply and its insertion.
using System.Collections.Generic;
using JetBrains.Application.DataContext;
using JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;

namespace JetBrains.ReSharper.Feature.Services.AI.CodeCompletion;

public interface ICodeCompletionSession
{
  string TextToInsert { get; }

  bool IsReady { get; }

  /// <summary>
  /// The code around the caret, with the marker printed at the caret.
  /// </summary>
  bool TryCreateCodeSets(string marker, out IReadOnlyCollection<CodeSet>? codeSets);

  CompletionResult TrySetResponse(string responseMessage);

  void Apply(IDataContext dataContext, string content);
}
