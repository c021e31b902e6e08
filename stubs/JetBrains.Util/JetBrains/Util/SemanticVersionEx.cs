// Stands in for the platform's semantic-version helper that cuts a version down to four numeric parts.
using System;
using System.Linq;

namespace JetBrains.Util
{
  public static class SemanticVersionEx
  {
    /// <summary>"1.2.3-eap4+build" gives 1.2.3.0: labels are dropped, missing parts are 0, parts past four are lost.</summary>
    public static Version ToVersion4Lossy(this string semanticVersion)
    {
      var core = semanticVersion.Split('-', '+')[0];
      var parts = core.Split('.').Take(4).Select(p => int.TryParse(p, out var n) ? n : 0).ToList();
      while (parts.Count < 4) parts.Add(0);
      return new Version(parts[0], parts[1], parts[2], parts[3]);
    }
  }
}
