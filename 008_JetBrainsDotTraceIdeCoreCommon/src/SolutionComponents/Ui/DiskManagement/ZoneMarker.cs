/*
 * Requires the text controls zone for the disk-management components.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.TextControl;

namespace JetBrains.DotTrace.Ide.Core.Common.SolutionComponents.Ui.DiskManagement;

[ZoneMarker]
public class ZoneMarker : IRequire<ITextControlsZone>
{
}
