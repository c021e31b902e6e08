// Stands in for the protocol framework's PrintEx extension: prints any value, list or printable object.
using System.Collections;
using JetBrains.Rd.Util;

namespace JetBrains
{
  public static class PrintableEx
  {
    public static void PrintEx<T>(this T value, PrettyPrinter printer)
    {
      switch (value)
      {
        case null:
          printer.Print("<null>");
          break;
        case IPrintable printable:
          printable.Print(printer);
          break;
        case string text:
          printer.Print("\"" + text + "\"");
          break;
        case IEnumerable items:
          printer.Print("[");
          var first = true;
          foreach (var item in items)
          {
            if (!first) printer.Print(", ");
            first = false;
            item.PrintEx(printer);
          }
          printer.Print("]");
          break;
        default:
          printer.Print(value.ToString());
          break;
      }
    }
  }
}
