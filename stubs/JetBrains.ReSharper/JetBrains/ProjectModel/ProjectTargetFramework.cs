// Stands in for the IDE's target framework of a project.
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.ProjectModel;

public sealed record ProjectTargetFramework(TargetFrameworkId FrameworkId);
