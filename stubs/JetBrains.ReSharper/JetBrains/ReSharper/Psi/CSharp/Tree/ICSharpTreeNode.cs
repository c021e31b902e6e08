// Stands in for the IDE's node of a C# syntax tree.
using System.Collections.Generic;
using JetBrains.ReSharper.Psi.Resolve;
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi.CSharp.Tree;

public interface ICSharpTreeNode : ITreeNode
{
  IEnumerable<IReference> GetReferences();
}
