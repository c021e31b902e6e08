// Stands in for the platform's operating system kinds.
namespace JetBrains.HabitatDetector
{
  public enum JetPlatform
  {
    Linux,
    MacOsX,
    Windows,
  }
}
