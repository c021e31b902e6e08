// Stands in for the IDE's storage of the syntax trees built for a source file.
using JetBrains.ReSharper.Psi.Tree;

namespace JetBrains.ReSharper.Psi;

public interface IPsiSourceFileStorage
{
  /// <summary>
  /// The tree of the file's primary language, once built.
  /// </summary>
  IFile? PrimaryFile { get; set; }
}
