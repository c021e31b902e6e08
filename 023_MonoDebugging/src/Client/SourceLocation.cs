/*
 * An immutable, serializable record of a code location: a method name, an optional symbol url,
 * start and end line and column, and an optional file hash.
 */
using System;
using JetBrains.Annotations;
using Debugger.Common.ManagedSymbols;

namespace Mono.Debugging.Client
{
  [Serializable]
  public class SourceLocation
  {
    /// <summary>A location known only by its method's name: no source, line or column.</summary>
    public SourceLocation([NotNull] string methodName) : this(methodName, null, 0, 0, 0, 0)
    {
    }

    /// <summary>
    /// Values are stored as given with no range checks, and the hash defaults to null.
    /// </summary>
    public SourceLocation([NotNull] string methodName, [CanBeNull] IManagedSymbolUrl symbolUrl,
      int line, int column, int endLine, int endColumn, byte[] hash = null)
    {
      MethodName = methodName;
      SymbolUrl = symbolUrl;
      Line = line;
      Column = column;
      EndLine = endLine;
      EndColumn = endColumn;
      FileHash = hash;
    }

    public override string ToString()
    {
      // Shows only the start position; EndLine, EndColumn and FileHash are left out.
      return string.Format("[SourceLocation Method={0}, Filename={1}, Line={2}, Column={3}]",
        MethodName, SymbolUrl, Line, Column);
    }

    [NotNull]
    public string MethodName { get; }

    [CanBeNull]
    public IManagedSymbolUrl SymbolUrl { get; }

    public int Line { get; }

    public int Column { get; }

    public int EndLine { get; }

    public int EndColumn { get; }

    public byte[] FileHash { get; }
  }
}
