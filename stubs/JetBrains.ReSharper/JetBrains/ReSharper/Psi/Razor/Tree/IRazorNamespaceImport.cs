// Stands in for the IDE's syntax tree node of a Razor @using directive.
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi.Razor.Tree;

public interface IRazorNamespaceImport : ITreeNode
{
}
