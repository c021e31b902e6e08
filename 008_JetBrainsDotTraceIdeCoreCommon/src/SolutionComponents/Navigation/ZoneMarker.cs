/*
 * Requires the PSI features implementation zone and the C# language zone for the navigation
 * components here.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.ReSharper.Psi.CSharp;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Util;

namespace JetBrains.DotTrace.Ide.Core.Common.SolutionComponents.Navigation;

[ZoneMarker]
public class ZoneMarker : IRequire<PsiFeaturesImplZone>, IRequire<ILanguageCSharpZone>
{
}
