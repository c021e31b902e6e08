// Stands in for the IDE's syntax tree of one file.

namespace JetBrains.ReSharper.Psi.Tree;

public interface IFile
{
}
