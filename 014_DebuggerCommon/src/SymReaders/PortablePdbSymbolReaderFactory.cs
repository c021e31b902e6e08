/*
 * Gives back a symbols reader or a failure reason instead of throwing when the symbols are
 * disabled or missing. CreateManagedSymbolReader opens a file or bytes that it is given.
 * CreateManagedSymbolReaderForAssembly looks for the PDB through the assembly's own debug entries.
 * Both paths meet in Create, which builds the reader and disposes it when the lifetime ends.
 */
using System.IO;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using Debugger.Common.Location;
using Debugger.Common.Location.Utils;
using Debugger.Common.ManagedSymbols;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace Debugger.Common.SymReaders
{
  /// <summary>
  /// Opens a module's portable PDB: the file given, or the one its assembly names (beside it or embedded in it). The
  /// reader lives as long as the given lifetime.
  /// </summary>
  public class PortablePdbSymbolReaderFactory : IManagedSymbolReaderFactory
  {
    public OneOf<SymbolsData, SymbolsLoadingFailureReason> CreateManagedSymbolReader(Lifetime lifetime, SymbolsInfo symbolsInfo,
      bool allowVersionsMismatch, ISymbolModuleInfo moduleInfo)
    {
      // A file location whose file is missing, or a location of any other kind, falls to null.
      var provider = symbolsInfo.SymbolsLocation switch
      {
        FileSystemSymbolsLocation file when file.Location.ExistsFile => MetadataReaderProvider.FromPortablePdbStream(File.OpenRead(file.Location.FullPath)),
        InMemorySymbolsLocation memory => MetadataReaderProvider.FromPortablePdbImage(System.Collections.Immutable.ImmutableArray.Create(memory.Bytes)),
        _ => null
      };
      // Both sides turn into the OneOf result implicitly.
      return provider == null ? SymbolsLoadingFailureReason.SymbolsNotFound : Create(lifetime, provider, symbolsInfo.SymbolsLocation, moduleInfo);
    }

    public OneOf<SymbolsData, SymbolsLoadingFailureReason> CreateManagedSymbolReaderForAssembly(Lifetime lifetime, FileSystemPath assemblyPath,
      DebugSymbolsKind symbolsKind, ISymbolModuleInfo moduleInfo)
    {
      // DllOnly is rejected before any file is opened.
      if (symbolsKind == DebugSymbolsKind.DllOnly)
        return SymbolsLoadingFailureReason.DisabledDebugSymbolsKind;
      if (assemblyPath == null || !assemblyPath.ExistsFile)
        return SymbolsLoadingFailureReason.SymbolsNotFound;
      // The PE reader is disposed when the method returns.
      using var peReader = new PEReader(File.OpenRead(assemblyPath.FullPath));
      // The callback answers null for a file that does not exist, which tells the search that no
      // PDB was found at that path; pdbPath stays null when the PDB comes from the assembly
      // itself.
      if (!peReader.TryOpenAssociatedPortablePdb(assemblyPath.FullPath, path => File.Exists(path) ? File.OpenRead(path) : null, out var provider, out var pdbPath))
        return SymbolsLoadingFailureReason.SymbolsNotFound;
      // An embedded PDB has no path of its own: the assembly stands for its location.
      return Create(lifetime, provider, FileSystemPath.Parse(pdbPath ?? assemblyPath.FullPath).ToSymbolsLocation(), moduleInfo);
    }

    /// <summary>
    /// The reader is disposed on lifetime termination, so SymbolsData stays usable only while the
    /// lifetime lasts.
    /// </summary>
    private static SymbolsData Create(Lifetime lifetime, MetadataReaderProvider provider, ISymbolsLocation location, ISymbolModuleInfo moduleInfo)
    {
      var reader = new PortablePdbSymbolReader(provider, moduleInfo);
      lifetime.OnTermination(reader.Dispose);
      return new SymbolsData(reader, location);
    }
  }
}
