using System;

namespace Debugger.Common.PathResolution
{
  /// <summary>
  /// The file name a path or URL ends in, after its last '/' or '\'; equal names compare ignoring case.
  /// </summary>
  public readonly struct ShortName : IEquatable<ShortName>
  {
    public string Name { get; }

    private ShortName(string name)
    {
      Name = name;
    }

    public static ShortName Create(string path)
    {
      return new ShortName(path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1));
    }

    public bool Equals(ShortName other) => string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);

    public override bool Equals(object obj) => obj is ShortName other && Equals(other);

    public override int GetHashCode() => Name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Name);

    public override string ToString() => Name;
  }
}
