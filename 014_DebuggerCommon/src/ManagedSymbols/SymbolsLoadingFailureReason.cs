namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// Why the symbols of a module were not loaded.
  /// </summary>
  public enum SymbolsLoadingFailureReason
  {
    /// <summary>The module was emitted at run time and has no symbols file.</summary>
    DynamicModule,
    /// <summary>The session's symbols kind does not load symbols of this kind.</summary>
    DisabledDebugSymbolsKind,
    /// <summary>No symbols were found for the module, beside it or embedded in it.</summary>
    SymbolsNotFound,
  }
}
