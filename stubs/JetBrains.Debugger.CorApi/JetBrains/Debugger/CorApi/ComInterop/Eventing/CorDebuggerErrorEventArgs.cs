// Stand-in for the CLR debugging API binding's managed callback event arguments CorDebuggerErrorEventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorDebuggerErrorEventArgs : CorEventArgs
  {
    public int HResult { get; set; }
  }
}
