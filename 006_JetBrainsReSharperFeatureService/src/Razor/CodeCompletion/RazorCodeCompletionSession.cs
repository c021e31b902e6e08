/*
 * Runs an AI code-completion session for Razor files: it gathers code around the caret for the
 * prompt, pulls a fenced code block out of the model's reply, checks and formats that block by
 * reparsing the file with it inserted, and then inserts text at the caret. TryCreateCodeSets grows
 * a code-set graph from the caret token. TrySetResponse passes the snippet through an aggregating
 * checker that wraps two Razor checkers, then records TextToInsert and IsReady. Apply must come
 * after a TrySetResponse that set IsReady. Both checkers reject a snippet that adds parse errors
 * or unbalances braces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JetBrains.Application.Changes;
using JetBrains.Application.DataContext;
using JetBrains.Application.Progress;
using JetBrains.Application.Settings;
using JetBrains.DocumentModel;
using JetBrains.DocumentModel.DataContext;
using JetBrains.DocumentModel.Transactions;
using JetBrains.Metadata.Reader.API;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.AI.CodeCompletion;
using JetBrains.ReSharper.Feature.Services.AI.CodeCompletion.Insertion;
using JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;
using JetBrains.ReSharper.Feature.Services.AI.CSharp.CodeCompletion.Insertion;
using JetBrains.ReSharper.Feature.Services.AI.Explain;
using JetBrains.ReSharper.Feature.Services.AI.Web.Utils;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.CodeStyle;
using JetBrains.ReSharper.Psi.CSharp;
using JetBrains.ReSharper.Psi.CSharp.Tree;
using JetBrains.ReSharper.Psi.Files;
using JetBrains.ReSharper.Psi.Html.Tree;
using JetBrains.ReSharper.Psi.Impl.CodeStyle;
using JetBrains.ReSharper.Psi.Modules;
using JetBrains.ReSharper.Psi.Razor.Parsing;
using JetBrains.ReSharper.Psi.Tree;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Text;
using JetBrains.Util;

namespace JetBrains.ReSharper.Feature.Services.AI.Web.Razor.CodeCompletion;

public class RazorCodeCompletionSession : ICodeCompletionSession
{
  /// <summary>
  /// Cost budget passed to CodeSetsGraph.Extend; it bounds how far the graph grows from the start
  /// node.
  /// </summary>
  private const int MaxCost = 1800;

  /// <summary>
  /// The node factory and token counter build each new graph; the document factory is handed to
  /// RazorInsertionChecker.
  /// </summary>
  private readonly CodeCompletionContext myCodeCompletionContext;
  private readonly ICodeSetNodesFactory myCodeSetNodesFactory;
  private readonly IInMemoryDocumentFactory myInMemoryDocumentFactory;
  private readonly IChatTokenCounter myChatTokenCounter;

  public RazorCodeCompletionSession(CodeCompletionContext codeCompletionContext,
    ICodeSetNodesFactory codeSetNodesFactory,
    IInMemoryDocumentFactory inMemoryDocumentFactory,
    IChatTokenCounter chatTokenCounter)
  {
    myCodeCompletionContext = codeCompletionContext;
    myCodeSetNodesFactory = codeSetNodesFactory;
    myInMemoryDocumentFactory = inMemoryDocumentFactory;
    myChatTokenCounter = chatTokenCounter;
  }

  /// <summary>
  /// Overwritten by each TrySetResponse call that gets past the regex match and the token lookup;
  /// earlier failures leave the previous value.
  /// </summary>
  public string TextToInsert { get; private set; }

  public bool IsReady { get; private set; }

  /// <summary>
  /// Walks up from the token, including the token itself, to the nearest node the factory can make
  /// a graph node of. It returns false when there is none. Otherwise it extends the graph both ways
  /// within the containing scope.
  /// </summary>
  private static bool TryExtendGraph(CodeSetsGraph graph, ITreeNode treeNode)
  {
    var codeSetNodesFactory = graph.CodeSetNodesFactory;
    var startNode = treeNode.GetContainingNode<ITreeNode>(codeSetNodesFactory.CanCreateGraphNode, true);

    if (startNode == null)
      return false;

    graph.Extend(GraphEdgesGetter.CreateFiltering(EdgeDirection.Bidirectional, 5, SearchScope.Containing), MaxCost, new[] { startNode }, null);
    return true;
  }

  /// <summary>
  /// Prints the code around the caret token, within MaxCost, with the marker at the caret.
  /// </summary>
  public bool TryCreateCodeSets(string marker, out IReadOnlyCollection<CodeSet>? codeSets)
  {
    // Set to an empty collection first, so an early false return still hands out a non-null
    // collection.
    codeSets = [];
    var tokenNode = myCodeCompletionContext.TokenNodePointer.GetTreeNode();
    var graph = new CodeSetsGraph(myCodeSetNodesFactory, myChatTokenCounter);
    if (tokenNode == null || !TryExtendGraph(graph, tokenNode))
      return false;
    // Returns true only when printing produced at least one code set.
    codeSets = graph.GetCodeSets(new CodeSetsGraphPrintingInfo(tokenNode.GetContainingFile(), myCodeCompletionContext.TreeOffset, marker));
    return codeSets.Count > 0;
  }

  public CompletionResult TrySetResponse(string responseMessage)
  {
    // The read lock covers the tree reads made by the pointer lookup and by both checkers.
    using (ReadLockCookie.Create())
    {
      // The greedy leading `.*` backtracks from the end, which favours the fence nearest the end
      // that has a language tag. A reply "```cs\nfoo();\n```" gives group 1 "cs" and group 2
      // "foo();\n", which is trimmed to "foo();". A fence with no tag does not match.
      Regex regex = new Regex(".*```([a-zA-Z_][a-zA-Z0-9_]*)\\s+(.*)```", RegexOptions.Singleline);
      var match = regex.Match(responseMessage);

      if (!match.Success)
      {
        IsReady = false;
        return CompletionResult.Failed;
      }

      // The pointer fails to resolve if the tree no longer holds the caret token, and the session
      // then stays not ready.
      var responseTokenNode = myCodeCompletionContext.TokenNodePointer.GetTreeNode();
      if (responseTokenNode == null)
      {
        IsReady = false;
        return CompletionResult.Failed;
      }

      var insertionChecker = new AggregatedInsertionChecker([
        new RazorInsertionChecker(myInMemoryDocumentFactory),
        new RazorInsertionChecker2()]);

      var result = CompletionInsertionTool.CheckAndFormat(match.Groups[2].Value.Trim(), responseTokenNode, myCodeCompletionContext.TreeOffset, insertionChecker, out var textToInsert);
      TextToInsert = textToInsert;
      // Only Success and SmthInsert allow Apply. Failed and Duplication leave IsReady false.
      IsReady = result is CompletionResult.Success or CompletionResult.SmthInsert;

      return result;
    }
  }

  /// <summary>
  /// Throws InvalidOperationException unless IsReady is set and the data context supplies both a
  /// document and an editor context. It then inserts the given content at the current caret offset.
  /// </summary>
  public void Apply(IDataContext dataContext, string content)
  {
    if (!IsReady)
      throw new InvalidOperationException("Invalid state: IsReady = false");

    var document = dataContext.GetData(DocumentModelDataConstants.DOCUMENT);
    if (document == null)
      throw new InvalidOperationException("Empty document");

    var editorContext = dataContext.GetData(DocumentModelDataConstants.EDITOR_CONTEXT);
    if (editorContext == null)
      throw new InvalidOperationException("Empty editor");

    document.InsertText(editorContext.CaretOffset, content, TextModificationSide.RightSide);
  }

  /// <summary>
  /// Runs checkers in order. Any result other than SmthInsert is returned at once. SmthInsert is
  /// remembered and the next checker is tried.
  /// </summary>
  private class AggregatedInsertionChecker : IInsertionChecker
  {
    IEnumerable<IInsertionChecker> checkers;

    public AggregatedInsertionChecker(IEnumerable<IInsertionChecker> checkers)
    {
      this.checkers = checkers;
    }
    public CompletionResult CheckAndFormat(string codeToInsert, TreeOffset treeOffset, ITreeNode tokenNode, out string formattedCode)
    {
      CompletionResult result = CompletionResult.Failed;
      formattedCode = null;

      foreach (IInsertionChecker checker in this.checkers)
      {
        CompletionResult checkerResult = checker.CheckAndFormat(codeToInsert, treeOffset, tokenNode, out string formattedCodeTemp);

        // Example: if the first checker returns SmthInsert and the second returns Success, the
        // second's text and result win. If both return SmthInsert, the last text is kept. With no
        // checkers the result is Failed with null text.
        if (checkerResult == CompletionResult.SmthInsert)
        {
          formattedCode = formattedCodeTemp;
          result = checkerResult;
          continue;
        }

        formattedCode = formattedCodeTemp;
        return checkerResult;
      }
      return result;
    }
  }
}

/// <summary>
/// Reparses the whole file with the snippet inserted, as a temporary source file. It rejects the
/// snippet if Razor or C# errors increase, if braces become unbalanced, or if the inserted C#
/// duplicates existing code. It then formats the inserted range and cuts the snippet back out using
/// the unchanged prefix and suffix lengths.
/// </summary>
public class RazorInsertionChecker : IInsertionChecker
{
  private readonly IInMemoryDocumentFactory myInMemoryDocumentFactory;

  public RazorInsertionChecker(IInMemoryDocumentFactory inMemoryDocumentFactory)
  {
    myInMemoryDocumentFactory = inMemoryDocumentFactory;
  }

  public CompletionResult CheckAndFormat(string codeToInsert, TreeOffset treeOffset, ITreeNode tokenNode, out string formattedCode)
  {
    var file = tokenNode.GetContainingFile();
    if (file is null)
    {
      formattedCode = null;
      return CompletionResult.Failed;
    }
    // sOfs is the text length before the caret and eOfs the length after it. For a 100-character
    // file with the caret at 40, these are 40 and 60.
    int sOfs = treeOffset.Offset;
    int eOfs = file.GetTextLength() - treeOffset.Offset;

    string inputText = file.GetText().Insert(treeOffset.Offset, codeToInsert);
    // Wrapping the original source file lets the modified text parse with the original module,
    // properties and resolve context.
    var psiSourceFile = new RazorPsiSourceFileWithLocation(file.GetSourceFile(), myInMemoryDocumentFactory, inputText);
    var fileWithInsertion = psiSourceFile.GetPsiFile(file.Language, new DocumentOffset(psiSourceFile.Document, 0));

    if (fileWithInsertion is null)
    {
      formattedCode = null;
      return CompletionResult.Failed;
    }

    // Either C# file may be null; ErrorsCount treats null as zero errors.
    IFile oldCS = GetCSharpFile(file);
    IFile newCS = GetCSharpFile(fileWithInsertion);

    // Only a change from balanced to unbalanced rejects the snippet, so a file that was already
    // unbalanced does not block insertions.
    if (ErrorsCount(fileWithInsertion) > ErrorsCount(file) || ErrorsCount(newCS) > ErrorsCount(oldCS) || (!IsBalanced(fileWithInsertion) && IsBalanced(file)))
    {
      formattedCode = null;
      return CompletionResult.Failed;
    }

    ITokenNode firstTokenIn = (ITokenNode)fileWithInsertion.FindTokenAt(treeOffset);
    // When the inserted text runs to the end of the file there is no token after it, so the file's
    // last token is used instead.
    ITokenNode lastTokenIn = (ITokenNode)fileWithInsertion.FindTokenAt(treeOffset + codeToInsert.Length) ?? fileWithInsertion.GetLastTokenIn();

    if (firstTokenIn is null)
    {
      formattedCode = null;
      return CompletionResult.Failed;
    }

    // The inserted C# range is checked against the first class-like declaration of the original C#
    // file, and only when that declaration has a body.
    var newMethod = oldCS?.Descendants<IClassLikeDeclaration>().Collect().FirstOrDefault();
    if (newMethod is not null && newMethod.Body is not null)
    {
      if(TryGetCSharpCodeRange(firstTokenIn, lastTokenIn, out var newCodeRange) && CSharpDuplicationsChecker.HasDuplications(newMethod, newCodeRange.FirstNode, newCodeRange.LastNode))
      {
        formattedCode = null;
        return CompletionResult.Duplication;
      }
    }

    // Steps one token inward on each side so the formatting range covers only tokens inside the
    // insertion.
    firstTokenIn = firstTokenIn.GetNextToken();
    lastTokenIn = lastTokenIn.GetPreviousToken();

    if (firstTokenIn is null || lastTokenIn is null)
    {
      formattedCode = null;
      return CompletionResult.Failed;
    }

    // When no inner range is left, the snippet is accepted unformatted.
    if (firstTokenIn.GetTreeStartOffset() >= lastTokenIn.GetTreeStartOffset())
    {
      formattedCode = codeToInsert;
      return CompletionResult.Success;
    }

    var formatter = file.Language.Formatter();
    if (formatter is null)
    {
      formattedCode = codeToInsert;
      return CompletionResult.SmthInsert;
    }
    var codeInsertionSettingsStore = file.GetSettingsStore();
    // The range spans from the start of the first inner token to the end of the last inner token
    // in the temporary document.
    var documentRange = new DocumentRange(psiSourceFile.Document, new TextRange(firstTokenIn.GetDocumentStartOffset().Offset, lastTokenIn.GetDocumentEndOffset().Offset));

    var formattingResult = formatter.CalculateFormattingChanges(new DocumentRangeFormatTask(documentRange, CodeFormatProfile.DEFAULT), psiSourceFile, new AdditionalFormatterParameters
    {
      OverrideSettingsStore = codeInsertionSettingsStore,
    });

    string documentText = formattingResult.GetEditedDocumentText();
    // This assumes formatting keeps the text outside the range the same length. With the
    // 100-character example edited to 112 characters, the snippet is 112 - 60 - 40 = 12 characters
    // starting at 40.
    int formattedCodeLength = documentText.Length - eOfs - sOfs;
    if (formattedCodeLength < 0)
    {
      formattedCode = null;
      return CompletionResult.Failed;
    }

    string formattedCodeSnippet = documentText.Substring(sOfs, formattedCodeLength);

    // Formatted text is used only when it differs from the suggestion by whitespace alone;
    // "if(x){y();}" and "if (x) { y(); }" match. Otherwise the raw snippet is returned as
    // SmthInsert.
    if (formattedCodeSnippet.Where(c => char.IsWhiteSpace(c) == false).SequenceEqual(codeToInsert.Where(c => char.IsWhiteSpace(c) == false)))
    {
      formattedCode = formattedCodeSnippet.TrimEnd();
      return CompletionResult.Success;
    }

    formattedCode = codeToInsert;
    return CompletionResult.SmthInsert;
  }

  /// <summary>
  /// Counts every error element under the node; null counts as zero, so two missing C# files
  /// compare equal.
  /// </summary>
  private static int ErrorsCount(ITreeNode? treeNode)
  {
    if (treeNode is null)
      return 0;

    return treeNode.Descendants<IErrorElement>().Collect().Count;
  }

  /// <summary>
  /// Returns the containing file of the first node, in token order, that translates to C#, or null
  /// if none does.
  /// </summary>
  private static IFile? GetCSharpFile(ITreeNode treeNode)
  {
    var start = treeNode.FindFirstTokenIn();
    var end = treeNode.FindLastTokenIn();
    if (start is null || end is null)
      return null;

    foreach (var node in new CodeRange(start, end))
    {
      if (node.TryTranslate(CSharpLanguage.Instance, out var range))
      {
        var csNode = range.FirstOrDefault();
        var csFile = csNode?.GetContainingFile();
        if (csFile is not null)
          return csFile;
      }
    }
    return null;
  }

  /// <summary>
  /// Scans forward from the first token, up to and including the last, for the first token that
  /// maps to C#. It scans backward the same way for the last such token. It fails if either scan
  /// finds none.
  /// </summary>
  private static bool TryGetCSharpCodeRange(ITokenNode firstTokenIn, ITokenNode lastTokenIn, out CodeRange codeRange)
  {
    if (firstTokenIn is null || lastTokenIn is null)
    {
      codeRange = default;
      return false;
    }

    ITreeNode? firstCSharpNode = null;
    {
      var lastTokenNext = lastTokenIn.GetNextToken();
      for (ITokenNode token = firstTokenIn; token != null && token != lastTokenNext; token = token.GetNextToken())
      {
        if (token.TryTranslate(CSharpLanguage.Instance, out var r))
        {
          firstCSharpNode = r.FirstNode;
          break;
        }
      }
    }

    ITreeNode? lastCSharpNode = null;
    {
      var firstTokenPrev = firstTokenIn.GetPreviousToken();
      for (ITokenNode token = lastTokenIn; token != null && token != firstTokenPrev; token = token.GetPreviousToken())
      {
        if (token.TryTranslate(CSharpLanguage.Instance, out var r))
        {
          lastCSharpNode = r.FirstNode;
          break;
        }
      }
    }

    if (firstCSharpNode is not null && lastCSharpNode is not null)
    {
      codeRange = new CodeRange(firstCSharpNode, lastCSharpNode);
      return true;
    }

    codeRange = default;
    return false;
  }

  /// <summary>
  /// Counts tokens whose whole text is "{" or "}". The count must never go negative and must end at
  /// zero, so "}{" fails even though it nets zero.
  /// </summary>
  private static bool IsBalanced(ITreeNode treeNode)
  {
    int length = 0;
    for (ITokenNode token = treeNode.FindFirstTokenIn(); token != null; token = token.GetNextToken())
    {
      switch (token.GetText())
      {
        case "{":
          length++;
          break;
        case "}":
          length--;
          break;
      }

      if (length < 0)
        return false;
    }

    return length == 0;
  }
}

/// <summary>
/// Source file over an in-memory document holding the modified text. Module, names, properties,
/// stamps and location come from the original file. The persistent ID gets a suffix so it differs
/// from the original's. It always reports itself valid and has its own PSI storage.
/// </summary>
internal class RazorPsiSourceFileWithLocation : UserDataHolder, IPsiSourceFileWithLocation
{
  private readonly IPsiSourceFile myOriginalPsiSourceFile;
  private readonly PsiSourceFileStorage myPsiSourceFileStorage;

  public RazorPsiSourceFileWithLocation(IPsiSourceFile originalPsiSourceFile, IInMemoryDocumentFactory documentFactory, string newText)
  {
    myOriginalPsiSourceFile = originalPsiSourceFile;
    myPsiSourceFileStorage = new PsiSourceFileStorage(this);
    Document = documentFactory.CreateSimpleDocumentFromText(newText, "temp");
    LastWriteTimeUtc = DateTime.Now;
  }

  public IPsiModule PsiModule => myOriginalPsiSourceFile.GetPsiModule();

  public IDocument Document { get; }

  public string Name => myOriginalPsiSourceFile.Name;

  public string DisplayName => myOriginalPsiSourceFile.DisplayName;

  public bool IsValid() => true;

  public string GetPersistentID() => myOriginalPsiSourceFile.GetPersistentID() + "mod";

  public ProjectFileType LanguageType => myOriginalPsiSourceFile.LanguageType;

  public PsiLanguageType PrimaryPsiLanguage => myOriginalPsiSourceFile.PrimaryPsiLanguage;

  public IPsiSourceFileProperties Properties => myOriginalPsiSourceFile.Properties;

  public IModuleReferenceResolveContext ResolveContext => myOriginalPsiSourceFile.ResolveContext;

  public IPsiSourceFileStorage PsiStorage => myPsiSourceFileStorage;

  public ModificationStamp? InMemoryModificationStamp => myOriginalPsiSourceFile.InMemoryModificationStamp;

  public ModificationStamp? ExternalModificationStamp => myOriginalPsiSourceFile.ExternalModificationStamp;

  public DateTime LastWriteTimeUtc { get; }

  public VirtualFileSystemPath Location => myOriginalPsiSourceFile.GetLocation();
}

/// <summary>
/// Builds the modified Razor file directly from text in the token's module and applies the same
/// error and brace checks, but on the Razor tree only. It formats the boundary tokens of the new
/// tree in place. The matcher then decides whether the formatted text can be returned as Success.
/// </summary>
public class RazorInsertionChecker2 : IInsertionChecker
{
  public CompletionResult CheckAndFormat(
    string codeToInsert,
    TreeOffset treeOffset,
    ITreeNode tokenNode,
    out string formattedCode)
  {
    var file = tokenNode.GetContainingFile();
    if (file is null)
    {
      formattedCode = null;
      return CompletionResult.Failed;
    }

    string inputText = file.GetText().Insert(treeOffset.Offset, codeToInsert);
    var fileWithInsertion = RazorElementFactory.GetInstance(file.Language).CreateFile(new StringBuffer(inputText), tokenNode.GetPsiModule());

    if (ErrorsCount(fileWithInsertion) > ErrorsCount(file) || (!IsBalanced(fileWithInsertion) && IsBalanced(file)))
    {
      formattedCode = null;
      return CompletionResult.Failed;
    }

    ITokenNode? newFirstTokenIn = (ITokenNode)fileWithInsertion.FindTokenAt(treeOffset);
    ITokenNode? newLastTokenIn = (ITokenNode)fileWithInsertion.FindTokenAt(treeOffset + codeToInsert.Length);

    if (newFirstTokenIn is null || newLastTokenIn is null)
    {
      formattedCode = null;
      return CompletionResult.Failed;
    }

    // Caret position inside the first token: with the token starting at 38 and the caret at 40,
    // this is 2.
    int newFirstTokenInOffset = treeOffset - newFirstTokenIn.GetTreeStartOffset();

    var formatter = file.Language.Formatter();
    var codeInsertionSettingsStore = file.GetSettingsStore();
    // With no formatter, formatting is skipped and the matcher works on the unformatted tree.
    formatter?.Format(newFirstTokenIn, newLastTokenIn, CodeFormatProfile.DEFAULT, new AdditionalFormatterParameters(null, codeInsertionSettingsStore));


    if (EquivalentCodeMatcher.CheckCodeIsPrefix(codeToInsert, newFirstTokenIn, newFirstTokenInOffset, out formattedCode))
    {
      return CompletionResult.Success;
    }

    formattedCode = codeToInsert;
    return CompletionResult.SmthInsert;
  }

  private static int ErrorsCount(ITreeNode treeNode)
  {
    return treeNode.Descendants<IErrorElement>().Collect().Count;
  }

  /// <summary>
  /// Same rule as RazorInsertionChecker.IsBalanced: the running count of "{" minus "}" must never
  /// go negative and must end at zero.
  /// </summary>
  private static bool IsBalanced(ITreeNode treeNode)
  {
    int length = 0;
    for (ITokenNode? token = treeNode.FindFirstTokenIn(); token != null; token = token.GetNextToken())
    {
      switch (token.GetText())
      {
        case "{":
          length++;
          break;
        case "}":
          length--;
          break;
      }

      if (length < 0)
        return false;
    }

    return length == 0;
  }
}
