/*
 * Converts an issue filter to and from a single settings string of four semicolon-separated
 * fields: process, module, namespace-and-type and method.
 */
using DPA.Core.Processing.Impl;

namespace DPA.Core.Presentation.Impl
{
  public static class IssueFilterSettingsStringParser
  {
    public static bool TryParse(string settingsString, out IssueFilter filter)
    {
      filter = null;

      if (string.IsNullOrEmpty(settingsString))
        return false;

      string[] split = settingsString.Split(';');
      // Anything but exactly four parts fails and leaves filter null; "a;;c;d" passes with an
      // empty module name.
      if (split.Length != 4)
        return false;

      filter = new IssueFilter(split[0], split[1], split[2], split[3]);
      return true;
    }

    public static string ToSettingsString(this IssueFilter coverageFilter)
    {
      return coverageFilter.ProcessName + ";" + coverageFilter.ModuleName + ";"
             + coverageFilter.NamespaceAndType + ";" + coverageFilter.MethodName;
    }
  }
}
