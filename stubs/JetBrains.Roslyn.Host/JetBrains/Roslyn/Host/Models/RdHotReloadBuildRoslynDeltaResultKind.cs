// Stands in for the Roslyn worker's hot reload protocol model: what building a delta came to.
namespace JetBrains.Roslyn.Host.Models;

public enum RdHotReloadBuildRoslynDeltaResultKind
{
  Success,
  NoChangesFound,
  ChangesNotCompiled,
  CompilationError
}
