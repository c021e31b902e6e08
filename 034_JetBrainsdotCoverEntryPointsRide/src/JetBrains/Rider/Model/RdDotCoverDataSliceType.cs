// What the coverage browser counts: statements, methods, types or namespaces.
namespace JetBrains.Rider.Model
{
  public enum RdDotCoverDataSliceType
  {
    Statements,
    Methods,
    Types,
    Namespaces
  }
}
