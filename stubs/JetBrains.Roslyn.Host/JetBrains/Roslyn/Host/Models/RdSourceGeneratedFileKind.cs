// Stands in for the Roslyn worker's model: how a generated file changed.
namespace JetBrains.Roslyn.Host.Models;

public enum RdSourceGeneratedFileKind
{
  Added,
  Modified,
  Removed
}
