using System;

namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// A file path as the user sees it, matched to paths without regard to case.
  /// </summary>
  public class UserDebugPath : IUserDebugPath
  {
    public UserDebugPath(string path) => Path = path;

    public string Path { get; }

    public ShortName ShortName => ShortName.Create(Path);

    public bool Match(string path) => string.Equals(Path, path, StringComparison.OrdinalIgnoreCase);

    public bool Match(ISymbolUrl url) => url.Match(Path);

    public override string ToString() => Path;
  }
}
