namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// The format the symbols of a module were read from.
  /// </summary>
  public enum SymbolsType
  {
    Portable,
    WindowsPdb,
    Mdb
  }
}
