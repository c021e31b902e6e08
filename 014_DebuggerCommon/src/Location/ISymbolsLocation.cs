namespace Debugger.Common.Location
{
  /// <summary>
  /// Where a module's symbols can be read from; locations compare by value.
  /// </summary>
  public interface ISymbolsLocation
  {
  }
}
