// Stands in for the IDE's .NET command-line interface of a toolset: the dotnet executable.
using JetBrains.Util;

namespace JetBrains.ProjectModel.BuildTools;

public sealed record DotNetCoreCli(VirtualFileSystemPath ExePath);
