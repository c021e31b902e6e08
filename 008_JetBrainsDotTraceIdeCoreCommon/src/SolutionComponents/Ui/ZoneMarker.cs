/*
 * Requires the Rider model zone for the UI components here.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Rider.Model;

namespace JetBrains.DotTrace.Ide.Core.Common.SolutionComponents.Ui;

[ZoneMarker]
public class ZoneMarker : IRequire<IRiderModelZone>
{
}
