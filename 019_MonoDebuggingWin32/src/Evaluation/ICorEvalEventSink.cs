using JetBrains.Debugger.CorApi.ComInterop.Eventing;

namespace Mono.Debugging.Win32.Evaluation
{
  /// <summary>Told by the runtime event processor when an evaluation in the debuggee completes or throws, and by the session when the debuggee exits.</summary>
  public interface ICorEvalEventSink
  {
    void OnComplete(object eventProcessor, CorEvalEventArgs e);

    void OnException(object eventProcessor, CorEvalEventArgs e);

    void OnDebuggeeExited();
  }
}
