/*
 * Lists candidate symbol locations for an assembly in a fixed order: a .pdb beside the assembly,
 * then a portable PDB embedded in the assembly and held in memory, then PDB paths recorded in the
 * PE debug directory. Results are produced lazily, so each source is read only when enumeration
 * reaches it. No candidate is checked for existence.
 */
using System.Collections.Generic;
using Debugger.Common.Location;
using Debugger.Common.Location.Utils;
using JetBrains.Annotations;
using JetBrains.Metadata.Debug.Pdb;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Mono.Debugging.Autofac;

namespace Mono.Debugging.Symbols
{
  [DebuggerSessionComponent]
  public class DefaultPdbPossibleLocationsFinder : IPdbPossibleLocationsFinder
  {
    private static readonly ILogger ourLogger = Logger.GetLogger(typeof(PdbSearcher));

    public IEnumerable<ISymbolsLocation> FindPdbsForAssembly(FileSystemPath assemblyPath)
    {
      // Yielded unconditionally: for /app/App.dll the candidate /app/App.pdb is returned even if
      // no such file exists.
      yield return GetPdbNextToAssembly(assemblyPath);
      var emdeddedPdb = GetEmbeddedPdb(assemblyPath);
      if (emdeddedPdb != null)
        yield return emdeddedPdb;

      foreach (var symbolsLocation in GetPdbsFromPE(assemblyPath))
        yield return symbolsLocation;
    }

    [NotNull]
    private static ISymbolsLocation GetPdbNextToAssembly([NotNull] FileSystemPath assemblyPath)
    {
      return assemblyPath.ChangeExtension("pdb").ToSymbolsLocation();
    }

    [CanBeNull]
    private static ISymbolsLocation GetEmbeddedPdb([NotNull] FileSystemPath assemblyPath)
    {
      var bytes = PdbUtils.TryGetDecompressedEmbeddedPortablePdb(assemblyPath);
      if (bytes != null)
        return new InMemorySymbolsLocation(bytes);

      return null;
    }

    [NotNull]
    private static IEnumerable<ISymbolsLocation> GetPdbsFromPE([NotNull] FileSystemPath assemblyPath)
    {
      // Catch logs any failure to read the debug directory. A null result ends the sequence with
      // no candidates taken from the PE.
      var debugInfos = ourLogger.Catch(() => PdbUtils.GetDebugInfosThrow(assemblyPath.ToAssemblyLocation()));
      if (debugInfos == null)
        yield break;

      foreach (var debugInfo in debugInfos)
      {
        if (debugInfo.PdbFile != null)
        {
          var resolvedPath = GetPathToPdb(assemblyPath, debugInfo.PdbFile);
          if (!resolvedPath.IsNullOrEmpty())
            yield return resolvedPath.ToSymbolsLocation();
        }
      }
    }

    [NotNull]
    private static FileSystemPath GetPathToPdb([NotNull] FileSystemPath assemblyPath, [NotNull] string pdbFile)
    {
      var pdbPath = FileSystemPath.TryParse(pdbFile);
      if (pdbPath.IsEmpty || !pdbPath.IsValidOnCurrentOS)
        return FileSystemPath.Empty;

      // Relative paths are resolved against the assembly folder, so sub/App.pdb next to
      // /app/App.dll becomes /app/sub/App.pdb. Paths relative to a drive root are returned as
      // recorded.
      if (!pdbPath.IsAbsolute && !pdbPath.IsRelativeToDriveRoot())
        return pdbPath.MakeAbsoluteBasedOn(assemblyPath.Directory);

      return pdbPath;
    }
  }
}
