namespace Mono.Debugging.Client.DisabledToInvokeMethods
{
  /// <summary>A call into the debuggee whose method the user may have disabled to invoke.</summary>
  public interface IDisableableMethodCall
  {
    DisabledToInvokeMethodInfo GetMethodInfo();
  }
}
