/*
 * Supplies AI code completion for Razor files. Both entry points reject sources whose language
 * type is not Razor. They then build a RazorCodeCompletionSession under a read lock, from the
 * shared code-set node factory, the in-memory document factory and the token counter.
 * TryCreateCompletionCodeSet returns that session's code sets for the caller's marker.
 * TryCreateCompletionSession also renders them into a prompt that asks the model for a YES/NO
 * decision and one razor snippet for the caret.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application;
using JetBrains.Application.Parts;
using JetBrains.DocumentModel;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.AI.CodeCompletion;
using JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;
using JetBrains.ReSharper.Feature.Services.AI.Explain;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Util;

namespace JetBrains.ReSharper.Feature.Services.AI.Web.Razor.CodeCompletion;

[ShellComponent(Instantiation.LegacyDefault)]
public class RazorCodeCompletionComponent(
  CodeSetProvidingComponent codeSetProvidingComponent,
  IInMemoryDocumentFactory inMemoryDocumentFactory) : ICodeCompletionComponent
{
  /// <summary>
  /// Razor completion is offered only when experimental features are allowed, and only for Razor
  /// project files.
  /// </summary>
  public bool IsApplicable(ProjectFileType? projectFileType, bool allowExperimental) =>
    allowExperimental && projectFileType is RazorProjectFileType;

  public bool TryCreateCompletionCodeSet(CodeCompletionContext codeCompletionContext,
    IChatTokenCounter tokenCounter, string marker,
    out IReadOnlyCollection<CodeSet>? codeSets)
  {
    if (codeCompletionContext.SourceFile.LanguageType is not RazorProjectFileType)
    {
      codeSets = null;
      return false;
    }

    using ReadLockCookie cookie = ReadLockCookie.Create();
    // The read lock stays held until the method returns, so it covers both building the session
    // and creating the code sets.
    RazorCodeCompletionSession session = new(
      codeCompletionContext,
      codeSetProvidingComponent.CodeSetNodesFactory,
      inMemoryDocumentFactory,
      tokenCounter);
    return session.TryCreateCodeSets(marker, out codeSets);
  }

  public bool TryCreateCompletionSession(CodeCompletionContext codeCompletionContext,
    IChatTokenCounter tokenCounter, out ICodeCompletionSession? completionSession,
    out string? requestMessage)
  {
    if (codeCompletionContext.SourceFile.LanguageType is not RazorProjectFileType)
    {
      completionSession = null;
      requestMessage = null;
      return false;
    }

    using ReadLockCookie cookie = ReadLockCookie.Create();
    completionSession = new RazorCodeCompletionSession(
      codeCompletionContext,
      codeSetProvidingComponent.CodeSetNodesFactory,
      inMemoryDocumentFactory,
      tokenCounter);

    // This marker string must match the <CARET_POSITION> token that the prompt below names as the
    // caret.
    completionSession.TryCreateCodeSets("<CARET_POSITION>", out var codeCompletionSet);
    // Each code set becomes a fenced block tagged with its source file's language type name in
    // lower case, followed by the code.
    var codeTag = codeCompletionSet.Select(code =>
      $"\n```{code.PsiSourceFile.LanguageType.Name.ToLower()}\n{code.Code}\n```\n");
    // The fixed text ends its lines with \r\n while code blocks are joined with \n. The reply
    // format requires a SHOULD_INSERT_CODE answer and a single razor fenced block under
    // CODE_TO_INSERT.
    requestMessage = "Your are an exceptionally skilled code completion generator.\r\n\r\n" +
                     "Consider the following code with caret position marked with <CARET_POSITION>:\r\n" +
                     string.Join("\n", codeTag) + "\r\n" +
                     "\r\n" +
                     "Answer SHOULD_INSERT_CODE:YES or SHOULD_INSERT_CODE:NO\r\n" +
                     "If yes, extend the code above without duplicating it or adding any " +
                     "extra text, comments, or explanations.\r\n" +
                     "You MUST follow the following format:\r\n" +
                     "SHOULD_INSERT_CODE: <YES/NO>\r\n" +
                     "CODE_TO_INSERT:\r\n" +
                     "```razor\r\n" +
                     "<code>\r\n" +
                     "```\r\n" +
                     "Feel free to answer 'SHOULD_INSERT_CODE:NO' if there is nothing to " +
                     "add more or you are unsure, how to extend it.\r\n" +
                     "If you decide to answer, write only ONE code snippet to replace " +
                     "<CARET_POSITION> token.";

    return true;
  }
}
