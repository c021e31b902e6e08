// Stands in for the IDE's C# declaration of a class, struct, record or interface.
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi.CSharp.Tree;

public interface IClassLikeDeclaration : ICSharpTreeNode
{
  /// <summary>
  /// The braces and members; null for a declaration without a body.
  /// </summary>
  ITreeNode? Body { get; }
}
