// Stands in for the Roslyn worker's hot reload protocol model: a place in a file.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdCoords(int Line, int Column);
