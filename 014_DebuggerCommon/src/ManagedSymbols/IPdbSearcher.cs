using System.Collections.Generic;
using Debugger.Common.Location;
using JetBrains.Util;

namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// Lists the places where the symbols of an assembly may be, in the order they should be tried.
  /// </summary>
  public interface IPdbSearcher
  {
    IEnumerable<ISymbolsLocation> FindPdbsForAssembly(FileSystemPath assemblyPath);
  }
}
