// Stand-in for the CLR debugging API binding's managed callback event arguments CorCustomNotificationEventArg.
namespace JetBrains.Debugger.CorApi.ComInterop.Eventing
{
  public class CorCustomNotificationEventArg : CorEventArgs
  {
  }
}
