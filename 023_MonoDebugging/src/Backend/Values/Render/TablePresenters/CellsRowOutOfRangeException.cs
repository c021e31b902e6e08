/*
 * Exception for a row index outside a collection of cells, with a message built from the index and
 * the length. Static helpers check an index against a count and throw when it is out of range.
 */
using System;
using System.Collections.Generic;
using Mono.Debugging.Resources;

namespace Mono.Debugging.Backend.Values.Render.TablePresenters;

public class CellsRowOutOfRangeException(int index, int length)
  : Exception(string.Format(Strings.CellOutOfRangeException_CellOIsOutOfRangeException, index, length))
{
  public static void ThrowIfNeeded<T>(ICollection<T> array, int index)
  {
    ThrowIfNeeded(array.Count, index);
  }

  public static bool IsValid<T>(ICollection<T> array, int index)
  {
    return IsValid(array.Count, index);
  }

  /// <summary>
  /// An index is valid when the length exceeds it. For example, length 3 accepts index 2 and
  /// rejects index 3.
  /// </summary>
  private static bool IsValid(int length, int index) => length > index;

  public static void ThrowIfNeeded(int length, int index)
  {
    if (!IsValid(length, index))
      throw new CellsRowOutOfRangeException(index, length);
  }
}
