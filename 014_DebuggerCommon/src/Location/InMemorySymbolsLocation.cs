using System.Linq;

namespace Debugger.Common.Location
{
  /// <summary>
  /// Symbols held as bytes, such as a PDB embedded in its assembly.
  /// </summary>
  public sealed class InMemorySymbolsLocation : ISymbolsLocation
  {
    public InMemorySymbolsLocation(byte[] bytes) => Bytes = bytes;

    public byte[] Bytes { get; }

    public override bool Equals(object obj) => obj is InMemorySymbolsLocation other && other.Bytes.SequenceEqual(Bytes);

    public override int GetHashCode() => Bytes.Length;

    public override string ToString() => $"in memory ({Bytes.Length} bytes)";
  }
}
