// Stands in for the IDE frontend's place of a node in the solution explorer: its parent's id.
namespace JetBrains.Rider.Model;

public sealed record RdProjectModelItemLocation(int ParentId);
