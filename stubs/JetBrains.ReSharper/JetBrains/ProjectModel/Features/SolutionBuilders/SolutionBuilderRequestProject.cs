// Stands in for the IDE's project requested in a build.

namespace JetBrains.ProjectModel.Features.SolutionBuilders;

public sealed record SolutionBuilderRequestProject(IProject Project);
