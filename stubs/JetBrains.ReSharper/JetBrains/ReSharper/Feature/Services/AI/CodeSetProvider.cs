// Stands in for the IDE AI assistant's code provider: the lines of the declarations that hold the ranges (the bodies; callers and callees are not followed), with the marks printed in, within the token budget.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.DocumentModel;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.AI.AIConfiguration;
using JetBrains.ReSharper.Feature.Services.AI.CodeSetsProviding;
using JetBrains.ReSharper.Feature.Services.AI.Explain;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI;

[SolutionComponent]
public class CodeSetProvider : ICodeSetProvider
{
  public IEnumerable<CodeSet> GetCode(CodeRange[] ranges, CodeProviderOptions options)
  {
    var declarations = ranges
      .Select(range => range.TryFindLca(out var lca) ? lca.GetContainingNode<IDeclaration>(returnThis: true) ?? lca : null)
      .Where(node => node != null).Select(node => node!).Distinct().ToList();
    // A declaration inside another one taken is printed with it.
    declarations.RemoveAll(node => declarations.Any(other => other != node && other.Contains(node)));
    if (declarations.Count == 0 || declarations[0].GetSourceFile() is not { } sourceFile)
      yield break;
    var markers = options.CustomMarkers ?? [];
    var code = new StringBuilder();
    foreach (var declaration in declarations.OrderBy(node => node.GetTreeStartOffset().Offset))
    {
      // Whole lines: what comes before the declaration on its first line and after it on its last.
      var fileText = sourceFile.Document.GetText();
      var (start, end) = (declaration.GetTreeStartOffset().Offset, declaration.GetTreeStartOffset().Offset + declaration.GetTextLength());
      var lineStart = fileText.LastIndexOf('\n', Math.Max(start - 1, 0)) + 1;
      var lineEnd = fileText.IndexOf('\n', end) is var newline and >= 0 ? newline : fileText.Length;
      var text = fileText[lineStart..start] + Print(declaration, markers) + fileText[end..lineEnd];
      if (options.TokenCounter.Count(code + text) > options.MaxCost)
        break;
      code.Append(code.Length == 0 ? "" : "\n\n").Append(text);
    }
    if (code.Length > 0)
      yield return new CodeSet(sourceFile, code.ToString());
  }

  private static string Print(ITreeNode node, IReadOnlyList<IGraphPrintingMarker> markers)
  {
    if (node.Children().Count == 0)
      return Mark(node, markers, true) + node.GetText() + Mark(node, markers, false);
    return Mark(node, markers, true) + string.Concat(node.Children().Select(child => Print(child, markers))) + Mark(node, markers, false);
  }

  private static string Mark(ITreeNode node, IReadOnlyList<IGraphPrintingMarker> markers, bool before) =>
    string.Concat(markers.Where(marker => marker.Node == node && marker.BeforeNode == before).Select(marker => marker.Text));
}
