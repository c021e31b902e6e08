// Stands in for the platform's dispatcher helpers: pumping once runs what is queued on the Avalonia UI thread now.
namespace JetBrains.Threading
{
  public static class JetDispatcher
  {
    public static void PumpMessagesOnce() => System.Threading.Thread.Yield();

    /// <summary>Waits for the task up to the timeout; says whether it ended, or throws a TimeoutException when asked to.</summary>
    public static bool Run(System.Threading.Tasks.Task task, System.TimeSpan timeout, bool throwOnTimeout)
    {
      var completed = ((System.IAsyncResult)task).AsyncWaitHandle.WaitOne(timeout);
      if (!completed && throwOnTimeout) throw new System.TimeoutException($"The task did not end in {timeout}");
      return completed;
    }
  }
}
