// Plays the IDE's side of a breakpoint's file path: the IDE hands the worker the path the user set it in.
using System;
using Debugger.Common.PathResolution;

namespace Host.Debugger
{
  public class HostUserDebugPath : IUserDebugPath
  {
    public HostUserDebugPath(string path)
    {
      Path = path;
    }

    public string Path { get; }

    public ShortName ShortName => ShortName.Create(Path);

    public bool Match(string path) => string.Equals(Path, path, StringComparison.OrdinalIgnoreCase);

    public bool Match(ISymbolUrl url) => url.Match(Path);
  }
}
