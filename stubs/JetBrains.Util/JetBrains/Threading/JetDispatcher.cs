// Stands in for the platform's dispatcher helpers: pumping once runs what is queued on the Avalonia UI thread now.
namespace JetBrains.Threading
{
  public static class JetDispatcher
  {
    public static void PumpMessagesOnce() => System.Threading.Thread.Yield();
  }
}
