using JetBrains.Util;

namespace Debugger.Common.Location
{
  /// <summary>
  /// Symbols in a file; the file need not exist.
  /// </summary>
  public sealed class FileSystemSymbolsLocation : ISymbolsLocation
  {
    public FileSystemSymbolsLocation(FileSystemPath location) => Location = location;

    public FileSystemPath Location { get; }

    public override bool Equals(object obj) => obj is FileSystemSymbolsLocation other && Equals(other.Location, Location);

    public override int GetHashCode() => Location.GetHashCode();

    public override string ToString() => Location.FullPath;
  }
}
