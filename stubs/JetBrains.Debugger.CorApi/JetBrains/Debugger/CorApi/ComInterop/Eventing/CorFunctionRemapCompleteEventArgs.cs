// Stand-in for the CLR debugging API binding's managed callback event arguments CorFunctionRemapCompleteEventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorFunctionRemapCompleteEventArgs : CorEventArgs
  {
    public ICorDebugFunction Function { get; set; }
  }
}
