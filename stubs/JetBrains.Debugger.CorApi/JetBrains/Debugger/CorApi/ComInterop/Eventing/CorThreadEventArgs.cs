// Stand-in for the CLR debugging API binding's managed callback event arguments CorThreadEventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorThreadEventArgs : CorEventArgs
  {
    public ICorDebugAppDomain AppDomain { get; set; }
  }
}
