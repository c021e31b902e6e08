// Plays the IDE and its AI assistant for Razor completion: the prompt for the caret in a .cshtml file, then a reply that breaks the braces and a good one.
using System;
using JetBrains.Application.Components;
using JetBrains.Application.DataContext;
using JetBrains.DocumentModel;
using JetBrains.DocumentModel.DataContext;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.AI;
using JetBrains.ReSharper.Feature.Services.AI.CodeCompletion;
using JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;
using JetBrains.ReSharper.Feature.Services.AI.Explain;
using JetBrains.ReSharper.Feature.Services.AI.Web.Razor.CodeCompletion;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.CSharp;
using JetBrains.ReSharper.Psi.Files;
using JetBrains.ReSharper.Psi.Html;
using JetBrains.ReSharper.Psi.Razor;
using JetBrains.ReSharper.Psi.Tree;
using JetBrains.Rider.Model;

namespace Host.Jobs
{
  public class RazorAiJob : IHostJob
  {
    /// <summary>
    /// The caret goes on the empty indented line inside Total, between "var sum = 0;" and "return
    /// sum;".
    /// </summary>
    public const string Page = "@page\n@using System.Linq\n<h1>Orders</h1>\n@code {\n  int Total()\n  {\n    var sum = 0;\n    \n    return sum;\n  }\n}\n";

    /// <summary>
    /// IndexOf finds the line break in front of "    return", so Caret is the end of the "    "
    /// line. It is -1 if Page loses that text.
    /// </summary>
    public static readonly int Caret = Page.IndexOf("\n    return", StringComparison.Ordinal);

    public string Name => "razor-ai";

    public string Usage => ": the AI completion prompt for a caret in a .cshtml file, a reply that breaks the braces (rejected) and a good one (inserted)";

    public int Run(string[] args)
    {
      using var definition = new LifetimeDefinition();
      // Start builds the shell and the session. The lifetime definition disposes them when Run
      // returns.
      var (session, prompt, document) = Start(definition.Lifetime);
      Console.WriteLine($"prompt:\n{prompt}\n");
      // This reply opens a brace without closing it, and Run expects the session to reject it as
      // Failed.
      var broken = session.TrySetResponse("SHOULD_INSERT_CODE: YES\nCODE_TO_INSERT:\n```razor\nif (sum == 0) {\n```");
      Console.WriteLine($"reply breaking the braces -> {broken}");
      // Both replies go to the same session in order, and TextToInsert is read after the good one.
      var good = session.TrySetResponse("SHOULD_INSERT_CODE: YES\nCODE_TO_INSERT:\n```razor\nsum += 42;\n```");
      Console.WriteLine($"good reply -> {good}, inserting \"{session.TextToInsert}\"");
      // The text is applied at Caret through an editor context on the in-memory document. The
      // document printed next shows the result.
      session.Apply(new DictionaryDataContext().With(DocumentModelDataConstants.DOCUMENT, document).With(DocumentModelDataConstants.EDITOR_CONTEXT, new DocumentEditorContext(Caret)), session.TextToInsert);
      Console.WriteLine($"document:\n{document.Buffer.GetText()}");
      // The exit code is 0 only when the broken reply fails and the good one succeeds.
      return broken == CompletionResult.Failed && good == CompletionResult.Success ? 0 : 1;
    }

    /// <summary>The Razor completion session for the caret in the page, its prompt and the page's document.</summary>
    public static (ICodeCompletionSession, string, IDocument) Start(Lifetime lifetime)
    {
      // Components come only from the Razor completion assembly, limited to the listed zones.
      var catalog = new ComponentCatalog(new[] { typeof(RazorCodeCompletionComponent).Assembly },
        typeof(IArtificialIntelligenceZone), typeof(ILanguageRazorZone), typeof(ILanguageHtmlZone), typeof(ILanguageCSharpZone), typeof(IRiderModelZone));
      // The shell's components, the code set provider and the document factory are all registered
      // before Compose.
      var shell = new ComponentContainer(lifetime)
        .Register(catalog.ComponentsMarkedWith(typeof(JetBrains.Application.ShellComponentAttribute)))
        .Register(new[] { typeof(CodeSetProvidingComponent), typeof(InMemoryDocumentFactory) }).Compose();
      var document = new InMemoryDocument(Page, "Orders.cshtml");
      var sourceFile = new DocumentPsiSourceFile(document, RazorProjectFileType.Instance, RazorLanguage.Instance);
      // The file is taken in the Razor language at the caret's document offset.
      var file = sourceFile.GetPsiFile(RazorLanguage.Instance, new DocumentOffset(document, Caret))!;
      var context = new CodeCompletionContext(sourceFile, file.FindTokenAt(new TreeOffset(Caret))!, new TreeOffset(Caret));
      var component = shell.GetComponent<ICodeCompletionComponent>();
      // The method's return value is ignored, and session and prompt are assumed non-null when
      // returned.
      component.TryCreateCompletionSession(context, new QuarterCharsTokenCounter(), out var session, out var prompt);
      return (session!, prompt!, document);
    }

    /// <summary>Plays the AI model's tokenizer: a token per four characters.</summary>
    private sealed class QuarterCharsTokenCounter : IChatTokenCounter
    {
      /// <summary>
      /// This is a ceiling division by four: 0 characters give 0 tokens, 1 to 4 give 1, and 5 gives
      /// 2.
      /// </summary>
      public int CountTokens(string text) => (text.Length + 3) / 4;
    }
  }
}
