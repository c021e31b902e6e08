// Stands in for the IDE's resolve context that sees every module of the solution.
using JetBrains.Metadata.Reader.API;

namespace JetBrains.ReSharper.Psi.ExtensionsAPI.Resolve;

public sealed class UniversalModuleReferenceContext : IModuleReferenceResolveContext
{
  public static readonly UniversalModuleReferenceContext Instance = new();
}
