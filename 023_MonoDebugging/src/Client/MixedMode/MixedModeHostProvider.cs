/*
 * Creates the mixed-mode host lazily, and only when the worker options ask to run in mixed mode;
 * the first host a subclass returns for the debuggee runtime is reused on later calls.
 */
namespace Mono.Debugging.Client.MixedMode
{
  public abstract class MixedModeHostProvider : IMixedModeHostProvider
  {
    private readonly IMixedModeDebuggerWorkerOptions myOptions;
    private IMixedModeHost myMixedModeHost;

    protected MixedModeHostProvider(IMixedModeDebuggerWorkerOptions options)
    {
      myOptions = options;
    }

    /// <inheritdoc />
    public IMixedModeHost GetHost()
    {
      if (!myOptions.RunInMixedMode) return null;

      return myMixedModeHost ?? (myMixedModeHost = GetHostForDebuggeeRuntime());
    }

    protected abstract IMixedModeHost GetHostForDebuggeeRuntime();
  }
}
