// Stands in for the IDE's build request: its target (build, rebuild, ...) and the projects asked for.
using System.Collections.Generic;

namespace JetBrains.ProjectModel.Features.SolutionBuilders;

public sealed record SolutionBuilderRequest(object BuildSessionTarget, IReadOnlyList<SolutionBuilderRequestProject> RequestedProjects);
