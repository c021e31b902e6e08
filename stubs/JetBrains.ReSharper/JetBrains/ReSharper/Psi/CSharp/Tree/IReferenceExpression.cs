// Stands in for the IDE's syntax node of a C# name used in an expression (qualified as a.b or not).
using JetBrains.ReSharper.Psi.Resolve;

namespace JetBrains.ReSharper.Psi.CSharp.Tree;

public interface IReferenceExpression : ICSharpTreeNode
{
  bool IsQualified { get; }

  IReference Reference { get; }
}
