/*
 * Marks this namespace's components as requiring the PSI features, C# language and viewer opener
 * zones.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.Util.Shell;
using JetBrains.ReSharper.Psi.CSharp;
using JetBrains.ReSharper.Resources.Shell;

namespace JetBrains.DotTrace.Ide.Core.Common.ShellComponents.Navigation
{
  [ZoneMarker]
  public class ZoneMarker : IRequire<PsiFeaturesImplZone>, IRequire<ILanguageCSharpZone>, IRequire<IViewerOpenerZone>
  {
  }
}
