// Stand-in for the platform's choice of what a reflective call does when the member is missing.
namespace JetBrains.Reflection
{
  public enum OnError
  {
    Throw,
    Ignore,
  }
}
