// Stands in for the IDE's special path shown in its diagnostics.

namespace JetBrains.Rider.Model;

public sealed record RdSpecialPath(string Name, string Description, string Path, RdSpecialPathKind Kind);
