namespace JetBrains.DPA.Protocol.Backend.Monitoring
{
  /// <summary>
  /// The monitoring scope's handler of stack trace collection; the scope builds it with the scope, and no protocol
  /// member asks it for work yet.
  /// </summary>
  public class CollectStackTraceHandler
  {
  }
}
