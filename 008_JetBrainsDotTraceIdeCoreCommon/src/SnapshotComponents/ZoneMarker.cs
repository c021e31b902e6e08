/*
 * Requires the dotTrace, project-model and snapshot-features zones for the snapshot components
 * under this namespace.
 */
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.DotTrace.Common.DalInterface.Zones;
using JetBrains.DotTrace.DataStructures.Zones;
using JetBrains.ProjectModel;

namespace JetBrains.DotTrace.Ide.Core.Common.SnapshotComponents;

[ZoneMarker]
public class ZoneMarker : IRequire<IDotTraceZone>, IRequire<IProjectModelZone>, IRequire<ISnapshotFeaturesZone>
{
}
