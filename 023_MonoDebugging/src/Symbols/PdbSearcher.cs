/*
 * Merges candidate PDB locations from every registered finder into one lazy sequence, keeping the
 * order of the finders and the order within each finder. Duplicates across finders are not
 * removed.
 */
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.Location;
using JetBrains.Annotations;
using JetBrains.Util;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Symbols
{
  [DebuggerSessionComponent]
  public class PdbSearcher : IPdbSearcher
  {
    [NotNull] private readonly IEnumerable<IPdbPossibleLocationsFinder> myPdbPossibleLocationsFinders;

    public PdbSearcher([NotNull] IEnumerable<IPdbPossibleLocationsFinder> pdbPossibleLocationsFinders)
    {
      myPdbPossibleLocationsFinders = pdbPossibleLocationsFinders;
    }

    [NotNull]
    public IEnumerable<ISymbolsLocation> FindPdbsForAssembly(FileSystemPath assemblyPath)
    {
      // Nothing is searched until the result is enumerated, and a consumer that stops early never
      // reaches later finders.
      return myPdbPossibleLocationsFinders.SelectMany(pdbPossibleLocationsFinder => 
        pdbPossibleLocationsFinder.FindPdbsForAssembly(assemblyPath));
    }
  }
}
