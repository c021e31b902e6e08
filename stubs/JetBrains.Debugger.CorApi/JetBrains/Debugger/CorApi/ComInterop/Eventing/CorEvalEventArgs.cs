// Stand-in for the CLR debugging API binding's managed callback event arguments CorEvalEventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorEvalEventArgs : CorEventArgs
  {
    /// <summary>The evaluation that completed or threw.</summary>
    public ICorDebugEval Eval { get; set; }
  }
}
