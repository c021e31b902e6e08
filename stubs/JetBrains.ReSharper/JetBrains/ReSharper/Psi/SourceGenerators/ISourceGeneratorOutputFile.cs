// Stands in for the IDE's file that a source generator produced, as the code model knows it.
using JetBrains.Util;

namespace JetBrains.ReSharper.Psi.SourceGenerators;

public interface ISourceGeneratorOutputFile
{
  VirtualFileSystemPath Location { get; }
}
