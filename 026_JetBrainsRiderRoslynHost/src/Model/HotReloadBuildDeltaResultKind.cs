namespace JetBrains.Rider.Model;

/// <summary>What building a hot reload delta came to.</summary>
public enum HotReloadBuildDeltaResultKind
{
  Success,
  NoChangesFound,
  ChangesNotCompiled,
  CompilationError
}
