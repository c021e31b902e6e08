/*
 * Records which known third-party control names occur, case-insensitively, in the full names of
 * assemblies loaded after construction. Assemblies already loaded before the handler was attached
 * are not seen, and the set keeps each matched name once.
 */
using System;
using System.Collections.Generic;
using JetBrains.ReSharper.Features.WinForms.Designer.Host;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core
{
  public class ThirdPartyControlsDetector
  {
    public HashSet<string> ThirdPartyControls { get; } = new(ThirdPartyControlsProviders.Names.Length);
    public ThirdPartyControlsDetector()
    {
      AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;
    }

    private void OnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
    {
      foreach (var thirdPartyName in ThirdPartyControlsProviders.Names)
      {
        if (args.LoadedAssembly.FullName?.Contains(thirdPartyName, StringComparison.CurrentCultureIgnoreCase) is true)
        {
          ThirdPartyControls.Add(thirdPartyName);
        }
      }
    }
  }
}
