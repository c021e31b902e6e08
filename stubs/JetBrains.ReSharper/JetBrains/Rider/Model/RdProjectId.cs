// Stands in for the IDE's protocol model of a project's id.
namespace JetBrains.Rider.Model;

public sealed record RdProjectId(int Value);
