// Stand-in for the CLR debugging API binding's managed callback event arguments CorDataBreakpointEventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorDataBreakpointEventArgs : CorEventArgs
  {
  }
}
