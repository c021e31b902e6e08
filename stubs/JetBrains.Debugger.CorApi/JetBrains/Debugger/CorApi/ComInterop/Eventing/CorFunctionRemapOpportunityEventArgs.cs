// Stand-in for the CLR debugging API binding's managed callback event arguments CorFunctionRemapOpportunityEventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorFunctionRemapOpportunityEventArgs : CorEventArgs
  {
    public ICorDebugFunction OldFunction { get; set; }
    public int OldILOffset { get; set; }
  }
}
