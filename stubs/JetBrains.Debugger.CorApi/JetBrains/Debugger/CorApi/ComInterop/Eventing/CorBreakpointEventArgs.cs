// Stand-in for the CLR debugging API binding's managed callback event arguments CorBreakpointEventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorBreakpointEventArgs : CorEventArgs
  {
    public ICorDebugBreakpoint Breakpoint { get; set; }
  }
}
