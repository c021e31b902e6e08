// Stands in for the IDE's storage of the syntax trees built for a source file.
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi;

public sealed class PsiSourceFileStorage : IPsiSourceFileStorage
{
  public PsiSourceFileStorage(IPsiSourceFile sourceFile) => SourceFile = sourceFile;

  public IPsiSourceFile SourceFile { get; }

  public IFile? PrimaryFile { get; set; }
}
