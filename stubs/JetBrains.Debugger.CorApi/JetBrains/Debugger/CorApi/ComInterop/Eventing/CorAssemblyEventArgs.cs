// Stand-in for the CLR debugging API binding's managed callback event arguments CorAssemblyEventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorAssemblyEventArgs : CorEventArgs
  {
    public ICorDebugAssembly Assembly { get; set; }
  }
}
