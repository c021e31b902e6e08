/*
 * Turns a debugger stack trace into source-code attachments for an AI assistant prompt.
 * SelectCodeRanges resolves up to six frames to source files and text ranges. FindByStacktrace
 * then maps each range to a syntax node and walks it. The walk collects the declarations it
 * references and, for the first frame only, the closures it contains and what they capture. Code
 * sets are then fetched from an ICodeSetProvider with start/end markers and wrapped as fenced code
 * blocks. One token budget is passed by reference through two attachment passes, so frame files
 * are served before files reached only through references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model;
using DPA.Core.Presentation.Impl;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.DocumentModel;
using JetBrains.Metadata.Reader.API;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.AI;
using JetBrains.ReSharper.Feature.Services.AI.AIConfiguration;
using JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;
using JetBrains.ReSharper.Feature.Services.AI.Explain;
using JetBrains.ReSharper.Feature.Services.Navigation.FqnNavigation;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.CSharp;
using JetBrains.ReSharper.Psi.CSharp.DeclaredElements;
using JetBrains.ReSharper.Psi.CSharp.Tree;
using JetBrains.ReSharper.Psi.CSharp.Util;
using JetBrains.ReSharper.Psi.ExtensionsAPI.Resolve;
using JetBrains.ReSharper.Psi.Files;
using JetBrains.ReSharper.Psi.Resolve;
using JetBrains.ReSharper.Psi.Tree;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Util;
using JetBrains.Util.DataStructures;
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace JetBrains.DPA.Ide.AI.Actions;

internal static class DpaAiAttachments
{
  /// <summary>
  /// Cap on collected frames. SelectCodeRangesInternal checks it only after adding a frame whose
  /// method resolved through the navigator.
  /// </summary>
  private const int MaxFramesCount = 6;
  /// <summary>
  /// Total token budget for attachments. FindByStacktraceInternal subtracts the tokens already
  /// used, e.g. 5000 - 1200 = 3800 left.
  /// </summary>
  private const int MaxTokens = 5000;

  /// <summary>
  /// One attachment: the file's full location path and the fenced Markdown text produced by
  /// FormFileContent.
  /// </summary>
  internal readonly struct AssistantFileAttachment(string path, string text)
  {
    public readonly string Path = path;
    public readonly string Text = text;
  }

  /// <summary>
  /// Per-frame input. TextRanges are the code to attach and MarkingRanges become issue start/end
  /// markers. Empty arrays are allowed: a frame with no TextRanges makes CollectAttachments attach
  /// the whole document.
  /// </summary>
  internal readonly struct FileAttachmentRanges
  {
    [NotNull] public readonly IPsiSourceFile SourceFile;
    [NotNull] public readonly TextRange[] TextRanges;
    [NotNull] public readonly TextRange[] MarkingRanges;

    public FileAttachmentRanges([NotNull] IPsiSourceFile sourceFile, [NotNull] TextRange[] textRanges, [NotNull] TextRange[] markingRanges)
    {
      SourceFile = sourceFile ?? throw new ArgumentNullException(nameof(sourceFile));
      TextRanges = textRanges ?? throw new ArgumentNullException(nameof(textRanges));
      MarkingRanges = markingRanges ?? throw new ArgumentNullException(nameof(markingRanges));
    }
  }

  /// <summary>
  /// Per-file result of one tree walk. IssueRanges are name ranges of referenced declarations,
  /// ClosureRanges maps a closure's range to the case-insensitive set of names it captures, and
  /// CapturedObjects are the ranges of the capturing nodes.
  /// </summary>
  private readonly struct FileRanges
  {
    public readonly HashSet<TextRange> IssueRanges;
    public readonly Dictionary<TextRange, HashSet<string>> ClosureRanges;
    public readonly HashSet<TextRange> CapturedObjects;

    public FileRanges()
    {
      IssueRanges = new HashSet<TextRange>(TextRangeComparer.Instance);
      ClosureRanges = new Dictionary<TextRange, HashSet<string>>(TextRangeComparer.Instance);
      CapturedObjects = new HashSet<TextRange>(TextRangeComparer.Instance);
    }
  }

  /// <summary>
  /// Defers to TextRange's own equality and hash; every range set and map in this class uses it.
  /// </summary>
  private sealed class TextRangeComparer : IEqualityComparer<TextRange>
  {
    public static readonly TextRangeComparer Instance = new();

    public bool Equals(TextRange x, TextRange y) => x.Equals(y);
    public int GetHashCode(TextRange obj) => obj.GetHashCode();
  }

  /// <summary>
  /// Treats two source files as the same key when they have the same runtime type and the same
  /// display name, ignoring case. Several frames in one file therefore merge into one entry. The
  /// hash uses the same case-insensitive display name, keeping it consistent with Equals.
  /// </summary>
  private sealed class FileComparer : IEqualityComparer<IPsiSourceFile>
  {
    public static readonly FileComparer Instance = new();

    public bool Equals(IPsiSourceFile x, IPsiSourceFile y)
    {
      if (ReferenceEquals(x, y)) return true;
      if (x is null || y is null) return false;
      if (x.GetType() != y.GetType()) return false;
      return x.DisplayName.Equals(y.DisplayName, StringComparison.OrdinalIgnoreCase);
    }

    public int GetHashCode(IPsiSourceFile obj) => StringComparer.OrdinalIgnoreCase.GetHashCode(obj.DisplayName);
  }

  private static TextRange? TryGetTextRange(StackFrame stackFrame, IDocument document, DocumentPosition docPos, ModifiedRangeStorage modifiedRangeStorage)
  {
    if (modifiedRangeStorage.TryGetValue(stackFrame.Id, out var modifiedRange))
    {
      return modifiedRange.Range;
    }

    var startLine = (Int32<DocLine>)(docPos.StartLine - 1);
    var startColumn = (Int32<DocColumn>)(docPos.StartColumn - 1);
    var endLine = (Int32<DocLine>)(docPos.EndLine - 1);
    var endColumn = (Int32<DocColumn>)(docPos.EndColumn - 1);

    var lastLine = document.GetLineCount();

    // GetLineCount is a count, so valid zero-based lines run from 0 to count - 1.
    if (startLine >= lastLine || endLine >= lastLine)
    {
      return null;
    }

    var startLineText = document.GetLineText(startLine);
    var endLineText = document.GetLineText(endLine);

    var startLineLength = (Int32<DocColumn>)startLineText.Length;
    var endLineLength = (Int32<DocColumn>)endLineText.Length;

    // A column equal to the line length is accepted and means the end of that line.
    if (startColumn > startLineLength || endColumn > endLineLength)
    {
      return null;
    }

    var startOffset = document.GetOffsetByCoords(new DocumentCoords(startLine, startColumn));
    var endOffset = document.GetOffsetByCoords(new DocumentCoords(endLine, endColumn));

    return new TextRange(startOffset, endOffset);
  }

  /// <summary>
  /// Depth-first walk of the subtree using an explicit stack. For every node it resolves the
  /// first-class references and records the name range of each target's first declaration under
  /// that declaration's own file, so the result can cover other files. When collectClosures is set,
  /// it also tracks the innermost enclosing closure and records unqualified captures of outer
  /// state. Those captures are always filed under nodeSourceFile.
  /// </summary>
  private static Dictionary<IPsiSourceFile, FileRanges> CollectClosureAndIssueRanges(ITreeNode node, IPsiSourceFile nodeSourceFile, bool collectClosures)
  {
    var fileRanges = new Dictionary<IPsiSourceFile, FileRanges>(FileComparer.Instance);

    var stack = new Stack<ITreeNode>();
    var closuresStack = new Stack<ICSharpClosure>();

    ICSharpClosure currentClosure = null;

    stack.Push(node);

    while (stack.Count != 0)
    {
      var x = stack.Pop();

      // A closure node is pushed back beneath its children and acts as an end sentinel. When it is
      // popped again, it is still the current closure, so the walk restores the enclosing closure
      // from closuresStack and skips it. Nested closures unwind in order.
      if (collectClosures && x is ICSharpClosure closure)
      {
        if (ReferenceEquals(currentClosure, closure))
        {
          if (closuresStack.Count > 0)
          {
            closuresStack.Pop();
          }

          currentClosure = closuresStack.Count > 0 ? closuresStack.Peek() : null;

          continue;
        }

        currentClosure = closure;
        closuresStack.Push(closure);
        stack.Push(x);
      }

      // Only nodes inside a closure are checked; the closure's range becomes the key and the
      // node's own range is kept as a captured object.
      if (currentClosure is not null && ContainsClosure(x, currentClosure, out var capturedObject))
      {
        var closurePsiRange = currentClosure.GetDocumentRange();
        var xPsiRange = x.GetDocumentRange();
        // Plain TextRange keys are built from document offsets so ranges from different walks
        // compare with TextRangeComparer.
        var closureTextRange = new TextRange(closurePsiRange.StartOffset.Offset, closurePsiRange.EndOffset.Offset);
        var xTextRange = new TextRange(xPsiRange.StartOffset.Offset, xPsiRange.EndOffset.Offset);

        if (fileRanges.TryGetValue(nodeSourceFile, out var ranges))
        {
          if (ranges.ClosureRanges.TryGetValue(closureTextRange, out var objects))
          {
            objects.Add(capturedObject);
          }
          else
          {
            objects = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            objects.Add(capturedObject);

            ranges.ClosureRanges.Add(closureTextRange, objects);
          }

          ranges.CapturedObjects.Add(xTextRange);
        }
        else
        {
          var tmpRanges = new FileRanges();
          var objects = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
          objects.Add(capturedObject);

          tmpRanges.ClosureRanges.Add(closureTextRange, objects);
          tmpRanges.CapturedObjects.Add(xTextRange);

          fileRanges.Add(nodeSourceFile, tmpRanges);
        }
      }

      // Children are pushed in order and so popped in reverse; the results are sets, so visit
      // order does not change them.
      foreach (var child in x.Children())
      {
        stack.Push(child);
      }

      var refs = x.GetFirstClassReferences();

      for (var i = 0; i < refs.Count; i++)
      {
        var declaredElement = refs[i].Resolve().DeclaredElement;
        // Only the first declaration is used. Elements with no declaration or no source file, such
        // as compiled metadata, are skipped.
        var declaration = declaredElement?.GetDeclarations().FirstOrDefault();
        var sourceFile = declaration?.GetSourceFile();

        if (sourceFile is null) continue;

        var nameRange = declaration.GetNameRange();

        var nodeRange = new TextRange(nameRange.StartOffset.Offset, nameRange.EndOffset.Offset);

        if (fileRanges.TryGetValue(sourceFile, out var ranges))
        {
          ranges.IssueRanges.Add(nodeRange);
        }
        else
        {
          ranges = new FileRanges();
          ranges.IssueRanges.Add(nodeRange);

          fileRanges.Add(sourceFile, ranges);
        }
      }
    }

    return fileRanges;
  }

  /// <summary>
  /// Decides whether an unqualified reference inside the closure reads state from outside it, and
  /// reports the captured name. Locals, value parameters and non-static local functions count when
  /// their declaring scope is not within the closure. A call to a non-static method reports "this".
  /// Any other non-static type member reports its text. Everything else is not a capture.
  /// </summary>
  private static bool IsRefExpressionRepresentsClosure(ITreeNode node, IReferenceExpression refExpr,
    ICSharpClosure closure, out string capturedObject)
  {
    var declaredElement = refExpr.Reference.Resolve().DeclaredElement;
    // Constants and ref locals are excluded; only ordinary value locals are treated as captured
    // variables.
    if (declaredElement is ICSharpLocalVariable { IsConstant: false, ReferenceKind: ReferenceKind.VALUE } localVariable)
    {
      var declaration = localVariable.GetSingleDeclaration<ICSharpDeclaration>();

      if (declaration is null)
      {
        capturedObject = null;
        return false;
      }

      // The containing scope of the declaration, not of the reference, decides capture: a local
      // declared inside the lambda is not captured.
      var containingScope = declaration.GetContainingScope<ILocalScope>(false);

      capturedObject = node.GetText();
      return !closure.Contains(containingScope);
    }

    if (declaredElement is IParameter { ContainingParametersOwner: IPrimaryConstructor })
    {
      var containingClass = refExpr.GetContainingNode<IClassLikeDeclaration>(false);

      capturedObject = node.GetText();
      return closure.Contains(containingClass);
    }

    if (declaredElement is IParameter { Kind: ParameterKind.VALUE } p)
    {
      // Without a scope node for the parameter the reference is not treated as a capture.
      var scopeNode = p.FindParameterScopeNode(refExpr);

      capturedObject = node.GetText();
      return scopeNode is not null
        ? !closure.Contains(scopeNode)
        : false;
    }

    // The is-var pattern always matches, so a missing single declaration is handled by the null
    // check below.
    if (declaredElement is ILocalFunction { IsStatic: false } localFunction &&
      localFunction.GetSingleDeclaration<ILocalFunctionDeclaration>() is var localFunctionDeclaration)
    {
      if (localFunctionDeclaration is null)
      {
        capturedObject = null;
        return false;
      }

      var containingScope = localFunctionDeclaration.GetContainingScope<ILocalScope>(false);

      capturedObject = node.GetText();
      return containingScope is not null
        ? !closure.Contains(containingScope)
        : false;
    }

    // Calling an instance method captures the instance, so the recorded name is "this" rather than
    // the method name.
    if (declaredElement is IMethod { IsStatic: false })
    {
      capturedObject = "this";
      return true;
    }

    if (declaredElement is ITypeMember { IsStatic: false })
    {
      capturedObject = node.GetText();
      return true;
    }

    capturedObject = null;
    return false;
  }

  /// <summary>
  /// this and base always count as captures. Qualified references like a.b never do here, though
  /// their unqualified qualifier a is still visited by the walk as a child node. A null node or
  /// closure yields false with no name.
  /// </summary>
  private static bool ContainsClosure(ITreeNode node, ICSharpClosure closure, out string capturedObject)
  {
    if (node is null || closure is null)
    {
      capturedObject = null;
      return false;
    }

    switch (node)
    {
      case IThisExpression:
        capturedObject = "this";
        return true;
      case IBaseExpression:
        capturedObject = "base";
        return true;
      case IReferenceExpression { IsQualified: false } refExpr:
        return IsRefExpressionRepresentsClosure(node, refExpr, closure, out capturedObject);
    }

    capturedObject = null;
    return false;
  }

  /// <summary>
  /// Translates a document range into the PSI file and takes the tokens at the first and last
  /// character (EndOffset - 1). If both are one token, the end moves to the token at EndOffset.
  /// Returns null when either token is missing.
  /// </summary>
  private static CodeRange? MapTextToCodeRange(IPsiSourceFile sourceFile, IFile file, TextRange textRange)
  {
    var documentRange = new DocumentRange(sourceFile.Document, textRange);
    var htr = file.Translate(documentRange);

    var start = file.FindTokenAt(htr.StartOffset);
    var end = file.FindTokenAt(htr.EndOffset - 1);

    if (start == end)
    {
      end = file.FindTokenAt(htr.EndOffset);
    }

    return start is { } s && end is { } e ? new CodeRange(s, e) : null;
  }

  /// <summary>
  /// Lazily maps each range and drops any that cannot be mapped to tokens.
  /// </summary>
  private static IEnumerable<CodeRange> MapTextToCodeRange(IPsiSourceFile sourceFile, IFile file, IEnumerable<TextRange> textRanges)
  {
    foreach (var textRange in textRanges)
    {
      var mapped = MapTextToCodeRange(sourceFile, file, textRange);

      if (mapped.HasValue)
      {
        yield return mapped.Value;
      }
    }
  }

  /// <summary>
  /// Builds a fenced Markdown block whose tag is the lowercased language name, e.g. CSHARP becomes
  /// csharp. The first line inside the fence is a // comment with the file name. FormatEx fills the
  /// {0}-{2} slots.
  /// </summary>
  private static string FormFileContent(string langName, string fileName, string code) =>
    """

    ```{0}
    // {1}
    {2}
    ```
    """.FormatEx(langName.ToLowerInvariant(), fileName, code);

  /// <summary>
  /// Builds attachments for files in insertion order against the shared currentTokenLimit. A file
  /// with no ranges is attached whole if it fits, otherwise by its first line if that fits. Those
  /// checks read the budget without reducing it. Other files get a code set with issue and closure
  /// markers, whose token count is subtracted. Because results is local to each call, each pass
  /// keeps its first code set even when the budget is already spent.
  /// </summary>
  private static List<AssistantFileAttachment> CollectAttachments(OrderedDictionary<IPsiSourceFile, OrderedHashSet<TextRange>> filesWithRanges,
    OrderedDictionary<IPsiSourceFile, OrderedHashSet<TextRange>> issueMarkingRanges, OrderedDictionary<IPsiSourceFile, OrderedDictionary<TextRange, string>> closureMarkingRanges,
    OrderedDictionary<IPsiSourceFile, OrderedHashSet<TextRange>> capturedObjectsMarkingRanges,
    ICodeSetProvider codeSetProvider, CodeProviderOptions options, ref int currentTokenLimit)
  {
    var results = new List<AssistantFileAttachment>();

    foreach (var (key, value) in filesWithRanges)
    {
      var sourceFile = key;
      var ranges = value;

      var file = sourceFile.GetPrimaryPsiFile();

      if (file is null)
      {
        continue;
      }

      // An empty range set comes from a frame whose declared element has no declarations.
      if (ranges.Count == 0)
      {
        var fileContent = sourceFile.Document.GetText();
        var content = FormFileContent(file.Language.Name, sourceFile.Name, fileContent);

        if (currentTokenLimit - options.TokenCounter.Count(content) <= 0)
        {
          if ((int)sourceFile.Document.GetLineCount() != 0)
          {
            var length = sourceFile.Document.GetLineLength((Int32<DocLine>)0);
            var firstLine = sourceFile.Document.GetText(new TextRange(0, (int)length));

            var firstLineContent = FormFileContent(file.Language.Name, sourceFile.Name, firstLine);

            if (currentTokenLimit - options.TokenCounter.Count(firstLineContent) > 0)
            {
              var fa = new AssistantFileAttachment(sourceFile.GetLocation().FullPath, firstLineContent);
              results.Add(fa);
            }
          }
        }
        else
        {
          var fa = new AssistantFileAttachment(sourceFile.GetLocation().FullPath, content);

          results.Add(fa);
        }

        continue;
      }

      // Only ranges that map to tokens reach the provider; this array can be empty even if ranges
      // was not.
      var codeRanges = MapTextToCodeRange(sourceFile, file, ranges).ToArray();

      var graphMarkers = new List<IGraphPrintingMarker>();

      if (issueMarkingRanges is not null && issueMarkingRanges.TryGetValue(sourceFile, out var issueRanges))
      {
        foreach (var c in MapTextToCodeRange(sourceFile, file, issueRanges).ToArray())
        {
          graphMarkers.Add(new GraphPrintingMarker(c.FirstNode, DpaPrompts.IssueStartsHereMark, true));
          graphMarkers.Add(new GraphPrintingMarker(c.LastNode, DpaPrompts.IssueEndsHereMark, false));
        }
      }

      if (closureMarkingRanges is not null && closureMarkingRanges.TryGetValue(sourceFile, out var closureRanges))
      {
        foreach (var (range, captured) in closureRanges)
        {
          var mapped = MapTextToCodeRange(sourceFile, file, range);

          if (mapped.HasValue)
          {
            graphMarkers.Add(new GraphPrintingMarker(mapped.Value.FirstNode, DpaPrompts.ClosureStartsHereMark.FormatEx(captured), true));
            graphMarkers.Add(new GraphPrintingMarker(mapped.Value.LastNode, DpaPrompts.ClosureEndsHereMark, false));
          }
        }
      }

      // options is shared across files and both passes. It is reset to null when this file has no
      // markers so markers from the previous file are not reused.
      options.CustomMarkers = graphMarkers.Count > 0
        ? graphMarkers
        : null;

      CodeSet codeSet;

      using (CompilationContextCookie.GetOrCreate(file.GetResolveContext()))
      {
        // The code set is requested under the file's own resolve context; only the first code set
        // returned is used.
        codeSet = codeSetProvider.GetCode(codeRanges, options).FirstOrDefault();
      }

      // A file with no code set is skipped once something is collected; before that, the pass ends
      // with an empty list.
      if (codeSet is null)
      {
        if (results.Count != 0)
        {
          continue;
        }

        return results;
      }

      var codeSetContent = FormFileContent(file.Language.Name, codeSet.PsiSourceFile.Name, codeSet.Code);

      // Example: limit 3800 and a code set of 4000 tokens leaves -200. That first set is still
      // added, and the next file in this pass then stops the loop before its own set is added.
      currentTokenLimit -= options.TokenCounter.Count(codeSetContent);

      if (currentTokenLimit <= 0 && results.Count > 0)
      {
        return results;
      }

      var codeSetPath = codeSet.PsiSourceFile.GetLocation().FullPath;

      var codeSetAttachment = new AssistantFileAttachment(codeSetPath, codeSetContent);

      results.Add(codeSetAttachment);
    }

    return results;
  }

  /// <summary>
  /// Returns the smallest common parent of the tokens at the range's first and last characters.
  /// Returns null when the file has no primary PSI file or either token cannot be found.
  /// </summary>
  [CanBeNull]
  private static ITreeNode FindTextNode(IPsiSourceFile sourceFile, TextRange textRange)
  {
    var file = sourceFile.GetPrimaryPsiFile();

    if (file is null)
    {
      return null;
    }

    var documentRange = new DocumentRange(sourceFile.Document, textRange);
    var htr = file.Translate(documentRange);

    var startNode = file.FindTokenAt(htr.StartOffset);
    var endNode = file.FindTokenAt(htr.EndOffset - 1);

    if (startNode is null || endNode is null)
    {
      return null;
    }

    return startNode.FindCommonParent(endNode);
  }

  /// <summary>
  /// Merges frame ranges per file via FileComparer and expands each range with a tree walk.
  /// Closures are collected only for the first frame (i == 0). Any text range that has no node
  /// makes the whole call return an empty array. Referenced declarations in files that already hold
  /// frame ranges join those ranges. The rest form a second tier that is attached only after all
  /// frame files, with whatever budget remains.
  /// </summary>
  private static AssistantFileAttachment[] FindAttachments(FileAttachmentRanges[] fileRanges, ICodeSetProvider codeSetProvider, CodeProviderOptions options,
    int tokenLimit)
  {
    var filesWithRanges = new OrderedDictionary<IPsiSourceFile, OrderedHashSet<TextRange>>(FileComparer.Instance);

    var filesWithIssueMarkingRanges = new OrderedDictionary<IPsiSourceFile, OrderedHashSet<TextRange>>(FileComparer.Instance);
    var filesWithMarkingRanges = new OrderedDictionary<IPsiSourceFile, OrderedHashSet<TextRange>>(FileComparer.Instance);
    var filesWithClosureMarkingRanges =
      new OrderedDictionary<IPsiSourceFile, OrderedDictionary<TextRange, string>>(FileComparer.Instance);
    var filesWithCapturedObjectsMarkingRanges =
      new OrderedDictionary<IPsiSourceFile, OrderedHashSet<TextRange>>(FileComparer.Instance);

    for (var i = 0; i < fileRanges.Length; i++)
    {
      var fr = fileRanges[i];

      var sourceFile = fr.SourceFile;

      if (!filesWithRanges.TryGetValue(sourceFile, out var ranges))
      {
        ranges = new OrderedHashSet<TextRange>(TextRangeComparer.Instance);
        filesWithRanges.Add(sourceFile, ranges);
      }

      // Collect closure and issue ranges
      foreach (var textRange in fr.TextRanges)
      {
        var node = FindTextNode(sourceFile, textRange);

        if (node is null)
        {
          return [];
        }

        // The range is kept only after its node was found, so every attach range in
        // filesWithRanges maps to a node.
        ranges.Add(textRange);

        Dictionary<IPsiSourceFile, FileRanges> closureAndIssueRanges;

        // The walk resolves references under the universal module context, independent of any
        // single project.
        using (CompilationContextCookie.GetOrCreate(UniversalModuleReferenceContext.Instance))
        {
          closureAndIssueRanges = CollectClosureAndIssueRanges(node, sourceFile, i == 0);
        }

        foreach (var (psiSourceFile, fileRanges2) in closureAndIssueRanges)
        {
          // Each closure's captured-name set is flattened to one comma-separated label for its
          // start marker.
          var closureRanges = JoinCapturedObjects(fileRanges2.ClosureRanges).ToArray();

          if (closureRanges.Length != 0)
          {
            if (filesWithClosureMarkingRanges.TryGetValue(psiSourceFile, out var marking))
            {
              marking.AddRange(closureRanges);
            }
            else
            {
              marking = new OrderedDictionary<TextRange, string>(TextRangeComparer.Instance);

              marking.AddRange(closureRanges);

              filesWithClosureMarkingRanges.Add(psiSourceFile, marking);
            }
          }

          if (fileRanges2.CapturedObjects.Count != 0)
          {
            if (filesWithCapturedObjectsMarkingRanges.TryGetValue(psiSourceFile, out var marking))
            {
              marking.AddRange(fileRanges2.CapturedObjects);
            }
            else
            {
              marking = new OrderedHashSet<TextRange>(TextRangeComparer.Instance);
              marking.AddRange(fileRanges2.CapturedObjects);

              filesWithCapturedObjectsMarkingRanges.Add(psiSourceFile, marking);
            }
          }

          // Issue ranges in a file that is already a frame file are added to that file's own
          // ranges set.
          if (filesWithRanges.TryGetValue(psiSourceFile, out var existingRanges))
          {
            existingRanges.AddRange(fileRanges2.IssueRanges);
          }
          else if (filesWithIssueMarkingRanges.TryGetValue(psiSourceFile, out var issueRanges))
          {
            issueRanges.AddRange(fileRanges2.IssueRanges);
          }
          else
          {
            issueRanges = new OrderedHashSet<TextRange>(TextRangeComparer.Instance);

            issueRanges.AddRange(fileRanges2.IssueRanges);

            filesWithIssueMarkingRanges.Add(psiSourceFile, issueRanges);
          }
        }
      }

      // Marking ranges are grouped per frame file and handed to the first pass as issue markers.
      foreach (var textRange in fr.MarkingRanges)
      {
        if (filesWithMarkingRanges.TryGetValue(sourceFile, out var markingRanges))
        {
          markingRanges.Add(textRange);
        }
        else
        {
          markingRanges = new OrderedHashSet<TextRange>(TextRangeComparer.Instance);
          markingRanges.Add(textRange);
          filesWithMarkingRanges.Add(sourceFile, markingRanges);
        }
      }
    }

    // The first pass attaches frame files with issue and closure markers. The second attaches
    // reference-only files with no markers. tokenLimit is passed by reference, so the second pass
    // starts from what the first left.
    return CollectAttachments(filesWithRanges, filesWithMarkingRanges, filesWithClosureMarkingRanges, filesWithCapturedObjectsMarkingRanges, codeSetProvider, options, ref tokenLimit)
      .Concat(CollectAttachments(filesWithIssueMarkingRanges, null, null, null,
        codeSetProvider, options, ref tokenLimit))
      .ToArray();
  }

  /// <summary>
  /// Runs the frame selection under a read lock and the universal compilation context. Returns the
  /// selected frames, their ranges in the same order, and whether frame 0 resolved through the
  /// navigator.
  /// </summary>
  public static (StackFrame[], FileAttachmentRanges[], bool) SelectCodeRanges(ISolution solution, StackTrace stackTrace,
    FqnNavigator navigator, ModifiedRangeStorage modifiedRangeStorage)
  {
    using var readLockCookie = ReadLockCookie.Create();
    using var compilationContextCookie = CompilationContextCookie.GetOrCreate(UniversalModuleReferenceContext.Instance);
    return SelectCodeRangesInternal(solution, stackTrace, navigator, modifiedRangeStorage);
  }

  /// <summary>
  /// Resolves each frame's method through the navigator by fully qualified name, document URL and
  /// module name. Unresolved user-code frames fall back to a solution file found by path. A
  /// resolved frame whose sequence-point range is out of bounds discards the whole selection and
  /// returns empty arrays.
  /// </summary>
  private static (StackFrame[], FileAttachmentRanges[], bool) SelectCodeRangesInternal(ISolution solution, StackTrace stackTrace, FqnNavigator navigator, ModifiedRangeStorage modifiedRangeStorage)
  {
    var fileRangesList = new List<FileAttachmentRanges>();
    var framesList = new List<StackFrame>();
    var fileRanges = Array.Empty<FileAttachmentRanges>();
    var frames = Array.Empty<StackFrame>();
    var rangesAdded = false;
    // Set only when the top frame (index 0) resolves to a declared element.
    var isCurrentFrame = false;

    for (var i = 0; i < stackTrace.StackFrames.Length; i++)
    {
      var stackFrame = stackTrace.StackFrames[i];

      var fqn = stackFrame.UserMethod.NameParts.Fqn;

      var element = new Element(ElementKind.Method, fqn, null);

      var filePath = stackFrame.SequencePoint?.Document?.Url;

      var (declaredElement, sourceFile) = navigator.GetDeclaredElement(element, filePath, stackFrame.UserMethod?.Module?.Name);

      TextRange textRange;
      List<TextRange> markingTextRanges;

      if (declaredElement is null)
      {
        if (stackFrame.IsUserCode && filePath is not null)
        {
          var path = VirtualFileSystemPath.Parse(filePath, solution.SolutionDirectory.InteractionContext);

          var fileFromSolution = solution.FindProjectItemsByLocation(path).FirstOrDefault() as IProjectFile;

          if (fileFromSolution?.ToSourceFile() is { } solutionFile && stackFrame.SequencePoint.DocumentPositions.Length != 0)
          {
            var range = TryGetTextRange(stackFrame, solutionFile.Document, stackFrame.SequencePoint.DocumentPositions[0], modifiedRangeStorage);

            if (range is null)
            {
              // Before any frame is collected an invalid fallback range ends selection with empty
              // results; later ones just skip the frame.
              if (framesList.Count == 0)
              {
                return (frames, fileRanges, isCurrentFrame);
              }

              continue;
            }

            var attachmentRange = new TextRange(range.Value.StartOffset, range.Value.EndOffset);

            framesList.Add(stackFrame);
            // Fallback frames always mark their own range, whatever rangesAdded holds.
            fileRangesList.Add(new FileAttachmentRanges(solutionFile, [attachmentRange], [attachmentRange]));

            if (!rangesAdded)
            {
              rangesAdded = true;
            }
          }
        }

        continue;
      }

      if (i == 0)
      {
        isCurrentFrame = true;
      }

      markingTextRanges = new List<TextRange>();

      var declarations = declaredElement.GetDeclarations();

      if (declarations.Count == 0)
      {
        framesList.Add(stackFrame);
        // No declarations means no range: the frame's file is later attached whole, or by its
        // first line, within budget.
        fileRangesList.Add(new FileAttachmentRanges(sourceFile, [], []));

        if (framesList.Count == MaxFramesCount)
        {
          break;
        }

        continue;
      }

      if (stackFrame.SequencePoint is null || stackFrame.SequencePoint.DocumentPositions.Length == 0)
      {
        // Without a sequence point the method's name range stands in for the executing code.
        var nameRange = declarations[0].GetNameRange();
        textRange = new TextRange(nameRange.StartOffset.Offset, nameRange.EndOffset.Offset);
      }
      else
      {
        var range = TryGetTextRange(stackFrame, sourceFile.Document, stackFrame.SequencePoint.DocumentPositions[0], modifiedRangeStorage);

        if (range is null)
        {
          return (frames, fileRanges, isCurrentFrame);
        }

        // An empty or one-character range gives little context, so the whole first declaration is
        // attached instead.
        if (range.Value.IsEmpty || range.Value.Length == 1)
        {
          var methodNameRange = declarations[0].GetTreeTextRange();
          textRange = new TextRange(methodNameRange.StartOffset.Offset, methodNameRange.EndOffset.Offset);
        }
        else
        {
          textRange = range.Value;
        }

        // Only the first range-bearing frame gets an issue marker. An earlier fallback frame also
        // sets rangesAdded and so suppresses the marker here.
        if (!rangesAdded)
        {
          markingTextRanges.Add(textRange);
          rangesAdded = true;
        }
      }

      framesList.Add(stackFrame);
      fileRangesList.Add(new FileAttachmentRanges(sourceFile, [textRange], markingTextRanges.ToArray()));

      if (framesList.Count == MaxFramesCount)
      {
        break;
      }
    }

    return (framesList.ToArray(), fileRangesList.ToArray(), isCurrentFrame);
  }

  /// <summary>
  /// Sets the budget to MaxTokens minus usedTokens. Counting uses the GPT-3.5 token profile, cost
  /// is capped at the same budget, and the code graph is followed one level into bodies, callers
  /// and callees.
  /// </summary>
  private static AssistantFileAttachment[] FindByStacktraceInternal(FileAttachmentRanges[] searchArgs, ICodeSetProvider codeSetProvider, int usedTokens)
  {
    var tokenLimit = MaxTokens - usedTokens;

    var options = new CodeProviderOptions()
    {
      TokenCounter = new GPTChatTokenCounter(TokenProfile.GPT35),
      MaxCost = tokenLimit,
      MaxDepth = 1,
      EdgeDirections = EdgeDirection.Body | EdgeDirection.Callers | EdgeDirection.Callees
    };

    return FindAttachments(searchArgs, codeSetProvider, options, tokenLimit);
  }

  /// <summary>
  /// Public entry point; the read lock covers every PSI access in the attachment search.
  /// </summary>
  public static AssistantFileAttachment[] FindByStacktrace(FileAttachmentRanges[] searchArgs, ICodeSetProvider codeSetProvider, int usedTokens)
  {
    using var readLockCookie = ReadLockCookie.Create();
    return FindByStacktraceInternal(searchArgs, codeSetProvider, usedTokens);
  }

  /// <summary>
  /// Yields one pair per closure with its captured names joined by ", ". The sets ignore case, so
  /// value and Value produce one name, and the order follows the set's enumeration.
  /// </summary>
  internal static IEnumerable<KeyValuePair<TextRange, string>> JoinCapturedObjects(Dictionary<TextRange, HashSet<string>> ranges)
  {
    foreach (var (key, value) in ranges)
    {
      yield return new KeyValuePair<TextRange, string>(key, string.Join(", ", value));
    }
  }
}
