// Stands in for the ETW collector's command-line builder.
using System.Collections.Generic;
using System.Linq;
using JetBrains.Etw.Param;

namespace JetBrains.Etw
{
  public static class EtwLaunchUtils
  {
    public static string BuildCommandLine(IEnumerable<ICollectorParam> parameters) => string.Join(" ", parameters.Select(p => p.ToCommandLine()));
  }
}
