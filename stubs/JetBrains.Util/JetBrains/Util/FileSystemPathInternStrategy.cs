// Stand-in for the platform's choice whether a parsed path is interned; this stand-in interns none.
namespace JetBrains.Util
{
  public enum FileSystemPathInternStrategy
  {
    None,
    INTERN,
    Memory,
    Agnostic,
  }
}
