// Stands in for the IDE's syntax tree node of a Razor file.
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi.Razor.Tree;

public interface IRazorFile : IFile
{
}
