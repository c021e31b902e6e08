// Stand-in for the CLR debugging API binding's managed callback event arguments CorUpdateModuleSymbolsEventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorUpdateModuleSymbolsEventArgs : CorEventArgs
  {
    public System.IO.Stream Stream { get; set; }
    public ICorDebugModule Module { get; set; }
  }
}
