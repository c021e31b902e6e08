namespace Debugger.Common.ManagedSymbols
{
  /// <summary>
  /// A local variable named in the symbols.
  /// </summary>
  public interface IManagedLocalVariable
  {
    string Name { get; }
  }
}
