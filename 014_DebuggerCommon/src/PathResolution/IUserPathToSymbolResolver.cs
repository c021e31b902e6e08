namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// Finds the symbol URL that a user path stands for, or null.
  /// </summary>
  public interface IUserPathToSymbolResolver
  {
    ISymbolUrl TryResolve(IUserDebugPath userPath);
  }
}
