// Stand-in for the CLR debugging API binding's managed callback event arguments CorModuleEventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorModuleEventArgs : CorEventArgs
  {
    public ICorDebugModule Module { get; set; }
    public ICorDebugAppDomain AppDomain { get; set; }
  }
}
