// Stand-in for the CLR debugging API binding's managed callback event arguments CorException2EventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorException2EventArgs : CorEventArgs
  {
  }
}
