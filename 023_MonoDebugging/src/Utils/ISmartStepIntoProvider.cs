using Mono.Debugging.Client;

namespace Mono.Debugging.Utils
{
  /// <summary>
  /// Lists the calls a smart step into can enter from the thread's current statement.
  /// </summary>
  public interface ISmartStepIntoProvider
  {
    SmartStepIntoInfo GetSmartStepIntoInfo(long threadId);
  }
}
