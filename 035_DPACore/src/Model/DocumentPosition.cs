/*
 * Represents a one-based span, from a start line and column to an end line and column, as an
 * immutable 16-byte value. Equality and hashing compare it field by field.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using DPA.Core.Util;

namespace DPA.Core.Model
{
  /// <summary>
  /// Line, column. One-based.
  /// </summary>
  [DebuggerDisplay("Position = {StartLine}:{StartColumn} - {EndLine}:{EndColumn}")]
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct DocumentPosition : IEquatable<DocumentPosition>
  {
    /// <summary>
    /// Explicit offsets place the four ints back to back, so the struct is exactly Size bytes;
    /// moving an offset or adding a field means Size must change with it.
    /// </summary>
    [FieldOffset(0)]
    public readonly int StartLine;
    [FieldOffset(4)]
    public readonly int StartColumn;
    [FieldOffset(8)]
    public readonly int EndLine;
    [FieldOffset(12)]
    public readonly int EndColumn;

    public const int Size = 16;


    public DocumentPosition(int startLine, int startColumn, int endLine, int endColumn)
    {
      StartLine = startLine;
      StartColumn = startColumn;
      EndLine = endLine;
      EndColumn = endColumn;
    }

    /// <summary>
    /// Folds each of the four coordinates into one hash with AddHash, so positions that Equals
    /// treats as equal always hash the same.
    /// </summary>
    public override int GetHashCode() =>
      StartLine.GetHashCode()
        .AddHash(StartColumn.GetHashCode())
        .AddHash(EndLine.GetHashCode())
        .AddHash(EndColumn.GetHashCode());

    public bool Equals(DocumentPosition other) =>
      StartLine == other.StartLine && StartColumn == other.StartColumn && EndLine == other.EndLine && EndColumn == other.EndColumn;

    public override bool Equals(object? obj)
    {
      if (obj is DocumentPosition other) return Equals(other);
      return false;
    }

    public override string ToString() => $"{StartLine}:{StartColumn} - {EndLine}:{EndColumn}";

  }
}
