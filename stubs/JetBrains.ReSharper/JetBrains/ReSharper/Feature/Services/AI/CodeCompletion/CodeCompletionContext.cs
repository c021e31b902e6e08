// Stands in for the IDE AI assistant's place of a completion request: the file, the token at the caret and the caret's offset.
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Feature.Services.AI.CodeCompletion;

public sealed class CodeCompletionContext
{
  public CodeCompletionContext(IPsiSourceFile sourceFile, ITokenNode tokenNode, TreeOffset treeOffset)
  {
    SourceFile = sourceFile;
    TokenNodePointer = new TreeNodePointer<ITokenNode>(tokenNode);
    TreeOffset = treeOffset;
  }

  public IPsiSourceFile SourceFile { get; }

  public TreeNodePointer<ITokenNode> TokenNodePointer { get; }

  public TreeOffset TreeOffset { get; }
}
