// Stands in for the IDE's solution explorer folder that holds a project's analyzer references for one target framework.
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.RdBackend.Common.Features.ProjectModel.View.References.Impl;

public sealed record AnalyzersFolderMark(TargetFrameworkId TargetFrameworkId);
