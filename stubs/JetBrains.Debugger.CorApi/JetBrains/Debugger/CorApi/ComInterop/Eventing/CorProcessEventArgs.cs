// Stand-in for the CLR debugging API binding's managed callback event arguments CorProcessEventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorProcessEventArgs : CorEventArgs
  {
    public ICorDebugProcess Process { get; set; }
  }
}
