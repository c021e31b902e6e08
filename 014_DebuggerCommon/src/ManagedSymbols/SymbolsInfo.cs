using Debugger.Common.Location;
using JetBrains.Metadata.Reader.API;

namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// What a symbols reader is made from: where the symbols are, the assembly they belong to and their kind.
  /// </summary>
  public sealed class SymbolsInfo
  {
    public SymbolsInfo(ISymbolsLocation symbolsLocation, IAssemblyLocation assemblyPath, DebugSymbolsKind kind)
    {
      SymbolsLocation = symbolsLocation;
      AssemblyPath = assemblyPath;
      Kind = kind;
    }

    public ISymbolsLocation SymbolsLocation { get; }

    /// <summary>Null when the module has no file.</summary>
    public IAssemblyLocation AssemblyPath { get; }

    public DebugSymbolsKind Kind { get; }
  }
}
