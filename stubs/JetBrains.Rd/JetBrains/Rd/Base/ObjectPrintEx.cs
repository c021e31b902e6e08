// Stand-in for the platform's printing of values for messages: an exception with its stack, a collection item by item.
using System.Collections;
using System.Linq;

namespace JetBrains.Rd.Base
{
  public static class ObjectPrintEx
  {
    public static string PrintToString(this object? value) =>
      value is ICollection items ? string.Join("\n", items.Cast<object>().Select(i => i.PrintToString())) : value?.ToString() ?? "null";
  }
}
