namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// A source path as the user's side names it, e.g. the file of a breakpoint.
  /// </summary>
  public interface IUserDebugPath
  {
    string Path { get; }
    ShortName ShortName { get; }
    bool Match(string path);
    bool Match(ISymbolUrl url);
  }
}
