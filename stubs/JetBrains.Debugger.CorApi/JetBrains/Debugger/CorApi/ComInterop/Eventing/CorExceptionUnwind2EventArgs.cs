// Stand-in for the CLR debugging API binding's managed callback event arguments CorExceptionUnwind2EventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorExceptionUnwind2EventArgs : CorThreadEventArgs
  {
  }
}
