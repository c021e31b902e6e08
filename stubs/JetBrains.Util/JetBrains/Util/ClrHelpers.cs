// Stands in for the platform's runtime helpers: the runtime compiles on several threads already.
namespace JetBrains.Util
{
  public static class ClrHelpers
  {
    public static void EnableMultithreadedJit()
    {
    }
  }
}
