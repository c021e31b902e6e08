/*
 * Build step that lists the define constants the autofix step may keep for the Verse subplatform:
 * the inherited $(DefineConstants) value and RIDER.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Build;
using JetBrains.Application.BuildScript.PreCompile.Autofix;

namespace JetBrains.Rider.Plugins.Verse.BuildScript
{
  public static class DefineRiderVerseConstants
  {
    [BuildStep]
    public static IEnumerable<AutofixAllowedDefineConstant> YieldAllowedDefineConstantsForEfCorePlugin()
    {
      var constants = new List<string>();
      constants.AddRange(new[] { "$(DefineConstants)", "RIDER" });

      // SelectMany over one-element arrays maps each string to exactly one entry, so two constants
      // give two results.
      return constants.SelectMany(s =>
        new[] { new AutofixAllowedDefineConstant(VerseInRiderProduct.ThisSubplatformName, s) });
    }
  }
}
