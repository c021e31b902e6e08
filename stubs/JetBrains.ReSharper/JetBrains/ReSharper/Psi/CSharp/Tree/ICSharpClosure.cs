// Stands in for the IDE's syntax node of the C# lambda or anonymous method, which may capture outer names.

namespace JetBrains.ReSharper.Psi.CSharp.Tree;

public interface ICSharpClosure : ICSharpTreeNode
{
}
