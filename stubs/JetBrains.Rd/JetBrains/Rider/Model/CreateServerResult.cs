// Stands in for the IDE model's answer to creating a diagnostics IPC server: the session id that later operations name.
namespace JetBrains.Rider.Model
{
  public sealed class CreateServerResult
  {
    public CreateServerResult(string sessionId)
    {
      SessionId = sessionId;
    }

    public string SessionId { get; }
  }
}
