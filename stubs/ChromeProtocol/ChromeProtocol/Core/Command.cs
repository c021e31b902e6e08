// Stands in for the DevTools protocol client's commands built by the domain classes.
using Newtonsoft.Json.Linq;

namespace ChromeProtocol.Core
{
  public sealed class Command<TResult> : ICommand<TResult>
  {
    public Command(string method, object? parameters = null)
    {
      Method = method;
      Parameters = parameters == null ? new JObject() : JObject.FromObject(parameters, ProtocolJson.Serializer);
    }

    public string Method { get; }

    public JObject Parameters { get; }
  }
}
