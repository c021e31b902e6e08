// Stands in for the IDE's .NET toolset of a solution.

namespace JetBrains.ProjectModel.BuildTools;

public sealed record DotNetCoreToolset(DotNetCoreCli Cli);
