// Stands in for the IDE's source file that has a path.
using JetBrains.Util;

namespace JetBrains.ReSharper.Psi;

public interface IPsiSourceFileWithLocation : IPsiSourceFile
{
  VirtualFileSystemPath Location { get; }
}
