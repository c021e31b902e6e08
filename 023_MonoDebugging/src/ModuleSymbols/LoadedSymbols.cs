/*
 * Describes the symbols of a module. InternalSymbolsInfo records whether symbols were loaded and
 * in which format. LoadedSymbols pairs a symbols location with the origin of the debug data and
 * gives that pair value equality, so equal pairs compare and hash alike.
 */
using JetBrains.Metadata.Debug;
using Debugger.Common;
using Debugger.Common.Location;
using Debugger.Common.Location.Utils;
using Debugger.Common.ManagedSymbols;
using JetBrains.Annotations;
using JetBrains.Util;

namespace Mono.Debugging.ModuleSymbols
{
  public readonly struct InternalSymbolsInfo
  {
    public bool AreLoaded { get; }
    /// <summary>
    /// Null exactly when the value was built by SymbolsNotLoaded, which makes every Is check return
    /// false because a null nullable never equals an enum value.
    /// </summary>
    private readonly SymbolsType? mySymbolsType;

    private InternalSymbolsInfo(bool areLoaded, SymbolsType? symbolsType)
    {
      mySymbolsType = symbolsType;
      AreLoaded = areLoaded;
    }

    public static InternalSymbolsInfo SymbolsLoaded(SymbolsType symbolsType)
    {
      return new InternalSymbolsInfo(true, symbolsType);
    }

    public static InternalSymbolsInfo SymbolsNotLoaded()
    {
      return new InternalSymbolsInfo(false, null);
    }

    public bool IsPortable()
    {
      return mySymbolsType == SymbolsType.Portable;
    }

    public bool IsPdb()
    {
      // Portable PDBs count as PDB here, so IsPdb is true for both WindowsPdb and Portable, while
      // IsWindowsPdb and IsPortable tell the two apart.
      return mySymbolsType == SymbolsType.WindowsPdb || mySymbolsType == SymbolsType.Portable;
    }

    public bool IsWindowsPdb()
    {
      return mySymbolsType == SymbolsType.WindowsPdb;
    }

    public bool IsMdb()
    {
      return mySymbolsType == SymbolsType.Mdb;
    }
  }

  public class LoadedSymbols
  {
    public LoadedSymbols([CanBeNull] ISymbolsLocation symbolsLocation, DebugDataOrigin debugDataOrigin)
    {
      SymbolsLocation = symbolsLocation;
      DebugDataOrigin = debugDataOrigin;
    }

    public LoadedSymbols([CanBeNull] FileSystemPath pathToSymbols, DebugDataOrigin debugDataOrigin) :
      this(pathToSymbols.ToSymbolsLocation(), debugDataOrigin)
    {
    }

    [CanBeNull]public ISymbolsLocation SymbolsLocation { get; }
    public DebugDataOrigin DebugDataOrigin { get; }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;
      if (ReferenceEquals(this, obj))
        return true;
      // Requiring the exact runtime type stops a derived instance from equaling a base one, which
      // keeps Equals symmetric.
      return obj.GetType() == GetType() && Equals((LoadedSymbols) obj);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // Mixes the location hash with the origin value, and a null location contributes 0.
        // Unchecked lets the multiply by 397 wrap on overflow instead of throwing.
        return ((SymbolsLocation != null ? SymbolsLocation.GetHashCode() : 0) * 397) ^ (int) DebugDataOrigin;
      }
    }

    private bool Equals(LoadedSymbols other)
    {
      return Equals(SymbolsLocation, other.SymbolsLocation) && DebugDataOrigin == other.DebugDataOrigin;
    }
  }
}
