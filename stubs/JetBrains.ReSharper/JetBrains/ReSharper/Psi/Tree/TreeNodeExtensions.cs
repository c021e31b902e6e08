// Stands in for the IDE's navigation of syntax trees: containing nodes, tokens in text order, descendants, offsets in the document.
using System;
using System.Linq;
using JetBrains.Application.Settings;
using JetBrains.DocumentModel;
using JetBrains.ReSharper.Psi.Modules;

namespace JetBrains.ReSharper.Psi.Tree;

public static class TreeNodeExtensions
{
  public static IFile? GetContainingFile(this ITreeNode node) => node.GetContainingNode<IFile>(returnThis: true);

  public static IPsiSourceFile? GetSourceFile(this ITreeNode node) => node.GetContainingFile()?.SourceFile;

  public static IPsiModule? GetPsiModule(this ITreeNode node) => node.GetContainingFile()?.PsiModule;

  /// <summary>
  /// The stand-in has no per-file settings.
  /// </summary>
  public static IContextBoundSettingsStore? GetSettingsStore(this ITreeNode node) => null;

  public static int GetTextLength(this ITreeNode node) => node.GetText().Length;

  public static T? GetContainingNode<T>(this ITreeNode node, Func<T, bool>? predicate = null, bool returnThis = false) where T : class, ITreeNode
  {
    for (var current = returnThis ? node : node.Parent; current != null; current = current.Parent)
      if (current is T found && (predicate == null || predicate(found)))
        return found;
    return null;
  }

  public static ITokenNode? FindFirstTokenIn(this ITreeNode node) =>
    node as ITokenNode ?? node.Children().Select(FindFirstTokenIn).FirstOrDefault(token => token != null);

  public static ITokenNode? FindLastTokenIn(this ITreeNode node) =>
    node as ITokenNode ?? node.Children().Reverse().Select(FindLastTokenIn).FirstOrDefault(token => token != null);

  public static ITokenNode GetFirstTokenIn(this ITreeNode node) => node.FindFirstTokenIn()!;

  public static ITokenNode GetLastTokenIn(this ITreeNode node) => node.FindLastTokenIn()!;

  public static ITokenNode? GetNextToken(this ITreeNode node)
  {
    for (var current = node; current.Parent is { } parent; current = parent)
      foreach (var sibling in parent.Children().SkipWhile(child => child != current).Skip(1))
        if (sibling.FindFirstTokenIn() is { } token)
          return token;
    return null;
  }

  public static ITokenNode? GetPreviousToken(this ITreeNode node)
  {
    for (var current = node; current.Parent is { } parent; current = parent)
      foreach (var sibling in parent.Children().Reverse().SkipWhile(child => child != current).Skip(1))
        if (sibling.FindLastTokenIn() is { } token)
          return token;
    return null;
  }

  public static TreeNodeEnumerable<T> Descendants<T>(this ITreeNode node) where T : ITreeNode => new(node);

  /// <summary>
  /// Tree offsets of a file's primary tree are its document's offsets; a tree with no document has an invalid range.
  /// </summary>
  public static DocumentRange GetDocumentRange(this ITreeNode node)
  {
    var start = node.GetTreeStartOffset().Offset;
    return new DocumentRange(node.GetSourceFile()?.Document!, start, start + node.GetTextLength());
  }

  public static DocumentOffset GetDocumentStartOffset(this ITreeNode node) => new(node.GetSourceFile()?.Document!, node.GetDocumentRange().StartOffset);

  public static DocumentOffset GetDocumentEndOffset(this ITreeNode node) => new(node.GetSourceFile()?.Document!, node.GetDocumentRange().EndOffset);
}
