// Stand-in for the CLR debugging API binding's managed callback event arguments CorException2EventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorException2EventArgs : CorThreadEventArgs
  {
    public CorDebugExceptionCallbackType EventType { get; set; }
    public ICorDebugFrame Frame { get; set; }
    public int Offset { get; set; }
  }
}
