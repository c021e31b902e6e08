// Stands in for the platform's target framework id (such as net10.0).

namespace JetBrains.Util.Dotnet.TargetFrameworkIds;

public sealed record TargetFrameworkId(string Name);
