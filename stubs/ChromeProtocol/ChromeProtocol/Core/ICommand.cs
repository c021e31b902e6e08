// Stands in for the DevTools protocol client's command: a method name and its parameters, answered by a TResult.
using Newtonsoft.Json.Linq;

namespace ChromeProtocol.Core
{
  public interface ICommand<TResult>
  {
    string Method { get; }

    JObject Parameters { get; }
  }
}
