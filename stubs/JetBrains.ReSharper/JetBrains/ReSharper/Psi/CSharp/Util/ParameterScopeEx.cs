// Stands in for the IDE's C# helper that finds the node a parameter is visible in: the function, lambda or type that declares it.
using System.Linq;
using JetBrains.ReSharper.Psi.CSharp.Tree;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi.CSharp.Util;

public static class ParameterScopeEx
{
  /// <summary>The closure or declaration that declares the parameter; the reference only says where to look from.</summary>
  public static ITreeNode? FindParameterScopeNode(this IParameter parameter, ITreeNode reference) =>
    parameter.GetDeclarations().FirstOrDefault()?.GetContainingNode<ITreeNode>(node => node is ICSharpClosure or IDeclaration);
}
