/*
 * Runs an AI completion session on a Razor document through a helper job that returns the session,
 * the prompt sent and the document. The first test checks three things. The prompt embeds the file
 * in a fenced block with a caret marker. An unbalanced reply is refused and leaves the session not
 * ready. A balanced reply is then inserted at the caret. The theory checks that both a refusal and
 * a reply with unbalanced braces fail and make Apply throw.
 */
using System;
using Host.Jobs;
using JetBrains.Application.DataContext;
using JetBrains.DocumentModel.DataContext;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.Feature.Services.AI.CodeCompletion;

namespace JetBrains.ReSharper.Feature.Services.AI.Web.Tests;

public class RazorCompletionTests
{
  [Fact]
  public void PromptMarksTheCaretAndOnlyABalancedReplyIsInserted()
  {
    using var definition = new LifetimeDefinition();
    var (session, prompt, document) = RazorAiJob.Start(definition.Lifetime);
    Assert.Contains("```razor\n@page", prompt);
    // The marker sits on its own line between the statements around the caret, keeping their
    // indentation.
    Assert.Contains("var sum = 0;\n    <CARET_POSITION>\n    return sum;", prompt);

    // This reply opens a brace it never closes, so it is rejected.
    Assert.Equal(CompletionResult.Failed, session.TrySetResponse("CODE_TO_INSERT:\n```razor\nif (sum == 0) {\n```"));
    // A failed reply leaves the session open for another reply on the same session.
    Assert.False(session.IsReady);
    Assert.Equal(CompletionResult.Success, session.TrySetResponse("CODE_TO_INSERT:\n```razor\nsum += 42;\n```"));

    // The context supplies the document and an editor context at the helper's caret; Apply inserts
    // the accepted text there.
    session.Apply(new DictionaryDataContext().With(DocumentModelDataConstants.DOCUMENT, document).With(DocumentModelDataConstants.EDITOR_CONTEXT, new DocumentEditorContext(RazorAiJob.Caret)), session.TextToInsert);
    Assert.Contains("var sum = 0;\n    sum += 42;\n    return sum;", document.Buffer.GetText());
  }

  [Theory]
  [InlineData("SHOULD_INSERT_CODE: NO")]
  [InlineData("```razor\n} } } sum++; { { {\n```")]
  public void RejectedReplyCannotBeApplied(string reply)
  {
    using var definition = new LifetimeDefinition();
    var (session, _, document) = RazorAiJob.Start(definition.Lifetime);
    Assert.Equal(CompletionResult.Failed, session.TrySetResponse(reply));
    // After a failed reply, Apply throws even when text is supplied directly.
    Assert.Throws<InvalidOperationException>(() => session.Apply(new DictionaryDataContext().With(DocumentModelDataConstants.DOCUMENT, document), "x"));
  }
}
