// Stand-in for the CLR debugging API binding's managed callback event arguments CorClassEventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorClassEventArgs : CorEventArgs
  {
    public ICorDebugClass Class { get; set; }
  }
}
