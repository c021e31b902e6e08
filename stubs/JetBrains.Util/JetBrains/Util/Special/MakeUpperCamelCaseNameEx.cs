// Stands in for the platform's helper that turns a name with spaces, dots or dashes into one upper camel case word.
using System.Linq;

namespace JetBrains.Util.Special;

public static class MakeUpperCamelCaseNameEx
{
  public static string MakeUpperCamelCaseName(this string name) =>
    string.Concat(name.Split(' ', '.', '-', '_').Where(w => w.Length > 0).Select(w => char.ToUpperInvariant(w[0]) + w[1..]));
}
