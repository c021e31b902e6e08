// Stand-in for the CLR debugging API binding's managed callback event arguments CorAppDomainEventArgs.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorAppDomainEventArgs : CorEventArgs
  {
    public ICorDebugAppDomain AppDomain { get; set; }
  }
}
