// Stands in for one named value of a node (a field, property or method result).
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdPairBackendModel(string Name, string Data);
