// Stands in for the Roslyn worker's model: a source generator's error.
namespace JetBrains.Roslyn.Host.Models;

public sealed record RdSourceGeneratorsError(string Generator, string Message);
