// Stands in for the platform's operating system kinds, a name the DPA filtering options page takes over System's.
namespace JetBrains.Util
{
  public enum OperatingSystem
  {
  }
}
