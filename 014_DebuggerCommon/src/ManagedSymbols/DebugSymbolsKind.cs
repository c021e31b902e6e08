namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// How the symbols of a module are to be found and used.
  /// </summary>
  public enum DebugSymbolsKind
  {
    /// <summary>From a symbols file on the local disk.</summary>
    Local,
    /// <summary>From a file the IDE hands over.</summary>
    Io,
    /// <summary>Only the module's own metadata, no PDB.</summary>
    DllOnly,
    /// <summary>A PDB is loaded but not used to describe stack frames.</summary>
    DoNotUsePdbOnStackFrame,
  }
}
