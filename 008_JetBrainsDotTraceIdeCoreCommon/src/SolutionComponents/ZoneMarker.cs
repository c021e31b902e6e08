/*
 * Requires the dotTrace, viewer-opener and project-model zones for the solution components here.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Common.Util.Shell;
using JetBrains.DotTrace.DataStructures.Zones;
using JetBrains.ProjectModel;

namespace JetBrains.DotTrace.Ide.Core.Common.SolutionComponents;

[ZoneMarker]
public class ZoneMarker : IRequire<IDotTraceZone>, IRequire<IViewerOpenerZone>, IRequire<IProjectModelZone>
{
}
