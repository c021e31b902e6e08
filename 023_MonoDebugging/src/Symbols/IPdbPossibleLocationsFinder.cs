/*
 * Yields candidate symbol locations for an assembly path; both the path and the result are
 * non-null.
 */
using System.Collections.Generic;
using Debugger.Common.Location;
using JetBrains.Annotations;
using JetBrains.Util;

namespace Mono.Debugging.Symbols
{
  public interface IPdbPossibleLocationsFinder
  {
    [NotNull]
    IEnumerable<ISymbolsLocation> FindPdbsForAssembly([NotNull] FileSystemPath assemblyPath);
  }
}
