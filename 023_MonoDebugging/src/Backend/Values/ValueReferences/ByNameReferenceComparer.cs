using System;
using System.Collections.Generic;

namespace Mono.Debugging.Backend.Values.ValueReferences
{
  /// <summary>
  /// Orders references by their names as the IDE lists members: case-insensitively, then by case.
  /// </summary>
  public sealed class ByNameReferenceComparer<TValue> : IComparer<IValueReference<TValue>>
  {
    public static readonly ByNameReferenceComparer<TValue> Instance = new ByNameReferenceComparer<TValue>();

    public int Compare(IValueReference<TValue> x, IValueReference<TValue> y)
    {
      var result = StringComparer.OrdinalIgnoreCase.Compare(x?.DefaultName, y?.DefaultName);
      return result != 0 ? result : StringComparer.Ordinal.Compare(x?.DefaultName, y?.DefaultName);
    }
  }
}
