// Stands in for the DevTools protocol's Runtime domain: evaluation in the page and the remote objects it returns.
using System.Collections.Generic;
using ChromeProtocol.Core;
using Newtonsoft.Json.Linq;

namespace ChromeProtocol.Domains
{
  public static class Runtime
  {
    /// <summary>
    /// Runtime.evaluate takes many more options in the protocol; this stub sends only these two,
    /// omitting returnByValue when it is null.
    /// </summary>
    public static ICommand<EvaluateRequestResult> Evaluate(string expression, bool? returnByValue = null) =>
      new Command<EvaluateRequestResult>("Runtime.evaluate", new { expression, returnByValue });

    public static ICommand<GetPropertiesRequestResult> GetProperties(RemoteObjectIdType objectId) =>
      new Command<GetPropertiesRequestResult>("Runtime.getProperties", new { objectId });

    public sealed class RemoteObjectIdType : WrappedString
    {
      public RemoteObjectIdType(string value) : base(value) { }
    }

    public sealed class RemoteObjectType
    {
      public string Type { get; set; } = "";
      public string? Subtype { get; set; }
      public JToken? Value { get; set; }
      public RemoteObjectIdType? ObjectId { get; set; }
    }

    public sealed class ExceptionDetailsType
    {
      public string Text { get; set; } = "";
      public RemoteObjectType? Exception { get; set; }

      public override string ToString() => Exception?.Value?.ToString() ?? Text;
    }

    public sealed class EvaluateRequestResult
    {
      public RemoteObjectType Result { get; set; } = null!;
      public ExceptionDetailsType? ExceptionDetails { get; set; }
    }

    public sealed class PropertyDescriptorType
    {
      public string Name { get; set; } = "";
      public RemoteObjectType? Value { get; set; }
    }

    public sealed class GetPropertiesRequestResult
    {
      public List<PropertyDescriptorType> Result { get; set; } = new();
    }
  }
}
