using JetBrains.Lifetimes;
using JetBrains.Util;

namespace DPA.Core.DataCollector.Etw
{
  public partial class AsyncEtwCollectorController
  {
    /// <summary>
    /// The collector's data is taken only while the controller lives; it is logged.
    /// </summary>
    private System.Action<Response> WrapDataReceiver(Lifetime lifetime) => response =>
    {
      if (lifetime.IsAlive)
        ourLogger.Trace("Collector data: answer {0}, {1} bytes", response.Answer, response.Body.Length);
    };
  }
}
