// Stands in for the DevTools protocol client bound to one target's session.
namespace ChromeProtocol.Runtime.Messaging
{
  public interface IScopedProtocolClient : IProtocolClient
  {
    string SessionId { get; }
  }
}
