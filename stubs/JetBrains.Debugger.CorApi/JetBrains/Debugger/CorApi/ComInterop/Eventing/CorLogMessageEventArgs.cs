// Stand-in for the CLR debugging API binding's managed callback event arguments CorLogMessageEventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorLogMessageEventArgs : CorEventArgs
  {
    public int Level { get; set; }
    public string LogSwitchName { get; set; }
    public string Message { get; set; }
  }
}
